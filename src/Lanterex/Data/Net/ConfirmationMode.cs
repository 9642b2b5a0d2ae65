namespace Lanterex.Data.Net
{
    /// <summary>
    /// New as of SPZ1-A Control Software v2.00
    /// </summary>
    public enum ConfirmationMode
    {
        /// <summary>
        /// Order fixes the numeric values, so None is the default value.
        /// </summary>
        None,
        Fixed,
        Random
    }
}
