/*
 * One access code slot, with a fixed index and settable text and color strings.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
    public interface IAccessCodeField
    {
        int Index { get; }

        string Text { get; set; }

        string Color { get; set; }
    }
}
