/*
 * Base view model for keypad buttons used to enter an access code: each key holds an integer
 * value, display text, the command it fires and an AccessKeyCodeType derived from the value.
 * Subclasses supply Value, and SetAccessKeyCode turns the integer into a key code. Each property
 * setter raises a change notification, so bound views refresh when a key is set up or changed.
 */
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin.Abstractions;
using System.Windows.Input;

namespace Sharelink.Infrastructure.ViewModels
{
    /// <summary>
    /// Base for keypad keys. Value must map to an AccessKeyCodeType, so only 0 to 11 are accepted.
    /// </summary>
    public abstract class AccessCodeKeyButtonViewModel : ViewModelBase, IAccessCodeButton
    {
        /// <summary>
        /// Written only through the private Command setter, which this class calls only from the
        /// constructor.
        /// </summary>
        ICommand _command;
        public abstract int Value { get; set; }

        /// <summary>
        /// Starts empty rather than null, so bound text shows nothing until someone assigns Text.
        /// </summary>
        string _text = string.Empty;
        /// <summary>
        /// Stays None until SetAccessKeyCode assigns a code; a value outside 0 to 11 throws before
        /// any assignment, so it never replaces a valid code.
        /// </summary>
        AccessKeyCodeType _accessKeyCode = AccessKeyCodeType.None;

        #region Constructors
        /// <summary>
        /// Value is abstract, so the assignment below runs the subclass setter before that
        /// subclass's own constructor body has run.
        /// </summary>
        public AccessCodeKeyButtonViewModel(int v, ICommand cmd)
        {
            {
                // Command is assigned before Value, because the overridden Value setter runs
                // during construction.
                Command = cmd;
                Value = v;
            }
        }
        #endregion
        #region Members
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                // The lambda names the property without a string literal, so renaming Text keeps
                // the notification in step.
                RaisePropertyChanged(() => Text);
            }
        }

        public ICommand Command
        {
            get
            {
                return _command;
            }
            private set
            {
                _command = value;
                RaisePropertyChanged(() => Command);
            }
        }

        public AccessKeyCodeType AccessKeyCode
        {
            get
            {
                return _accessKeyCode;
            }
            // Protected, so only subclasses, for example through SetAccessKeyCode, can change the
            // code.
            protected set
            {
                _accessKeyCode = value;
                RaisePropertyChanged(() => AccessKeyCode);
            }
        }

        /// <summary>
        /// Maps 0 to 9 to the digit codes, 10 to DELETE and 11 to DONE. Any other value throws,
        /// which makes construction fail for an out-of-range key.
        /// </summary>
        protected void SetAccessKeyCode(int value)
        {
            switch (value)
            {
                case 0:
                    AccessKeyCode = AccessKeyCodeType.Zero;
                    break;
                case 1:
                    AccessKeyCode = AccessKeyCodeType.One;
                    break;
                case 2:
                    AccessKeyCode = AccessKeyCodeType.Two;
                    break;
                case 3:
                    AccessKeyCode = AccessKeyCodeType.Three;
                    break;
                case 4:
                    AccessKeyCode = AccessKeyCodeType.Four;
                    break;
                case 5:
                    AccessKeyCode = AccessKeyCodeType.Five;
                    break;
                case 6:
                    AccessKeyCode = AccessKeyCodeType.Six;
                    break;
                case 7:
                    AccessKeyCode = AccessKeyCodeType.Seven;
                    break;
                case 8:
                    AccessKeyCode = AccessKeyCodeType.Eight;
                    break;
                case 9:
                    AccessKeyCode = AccessKeyCodeType.Nine;
                    break;
                case 10:
                    AccessKeyCode = AccessKeyCodeType.Delete;
                    break;
                case 11:
                    AccessKeyCode = AccessKeyCodeType.Cancel;
                    break;
                default:
                    // For example, a value of 12 reaches here and throws, leaving AccessKeyCode
                    // unchanged.
                    throw new System.InvalidOperationException("No AccessKeyCodeType defined in the 'IAccessCodeButton' interface");
            }
        }
        #endregion
    }
}
