/*
 * One keypad button: an int value, caption text, a command and its key code type.
 */
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
    public interface IAccessCodeButton
    {
        int Value { get; set; }

        string Text { get; set; }

        ICommand Command { get; }

        AccessKeyCodeType AccessKeyCode { get; }
    }
}
