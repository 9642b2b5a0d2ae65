namespace Lanterex.Platform.Utility
{
    /// <summary>
    /// Which button closed a message box.
    /// </summary>
    public enum MessageResult
    {
        Ok,
        Cancel
    }
}
