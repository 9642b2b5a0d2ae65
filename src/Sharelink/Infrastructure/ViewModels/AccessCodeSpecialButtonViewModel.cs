/*
 * Keypad button for a non-digit action such as delete or cancel. Unlike the digit button, setting
 * Value does not touch Text here, but it still notifies and calls SetAccessKeyCode.
 */
using System.Windows.Input;

namespace Sharelink.Infrastructure.ViewModels
{
    public class AccessCodeSpecialButtonViewModel : AccessCodeKeyButtonViewModel
    {
        int _value;

        #region Constructors
        public AccessCodeSpecialButtonViewModel(int v, ICommand cmd)
            : base(v, cmd)
        {

        }
        #endregion
        #region Members
        public override int Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                RaisePropertyChanged(() => Value);
                SetAccessKeyCode(value);
            }
        }

        #endregion
    }
}
