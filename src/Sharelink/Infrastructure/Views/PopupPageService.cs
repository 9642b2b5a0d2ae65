/*
 * Declares two plain enums, the popup page kinds and the RememberMeParameter options, with no
 * behaviour attached.
 */
namespace Sharelink.Infrastructure.Views
{
    public enum PopupPageType
    {
        EntryWithImage,
        LabelNoImage
    }

    public enum RememberMeParameter
    {
        All,
        Role,
        Password,
        AccessCode
    }
}
