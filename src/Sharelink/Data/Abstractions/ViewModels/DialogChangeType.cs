/*
 * A requested dialog change: open, close, or None as the zero default.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
    public enum DialogChangeType
    {
        None = 0,
        Open,
        Close
    }
}
