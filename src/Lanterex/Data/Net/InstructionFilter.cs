namespace Lanterex.Data.Net
{
    /// <summary>
    /// The kind of filter a discovery instruction applies.
    /// </summary>
    public enum InstructionFilter
    {
        /// <summary>
        /// None is zero, the default when no filter is set.
        /// </summary>
        None,
        PartNumber,
        ModelName,
        Range
    }
}
