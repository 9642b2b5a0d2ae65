/*
 * Kinds of HDMI dialog: unsupported signal (0) or active (1).
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
    public enum HDMIDialogType
    {
        UnSupportedSignal,
        Active,
    }
}
