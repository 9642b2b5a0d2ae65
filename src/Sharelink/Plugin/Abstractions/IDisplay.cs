namespace Sharelink.Plugin.Abstractions
{
    /// <summary>
    /// Screen metrics used to size views.
    /// </summary>
    public interface IDisplay
    {
        /// <summary>
        /// The shorter side of the screen in device-independent pixels.
        /// </summary>
        int SmallerScreenDimensionInDip { get; }
    }
}
