/*
 * Keypad button for one digit: setting Value also shows that digit as Text, raises a change
 * notification and passes the value to the base class's SetAccessKeyCode.
 */
using System.Windows.Input;

namespace Sharelink.Infrastructure.ViewModels
{
    public class AccessCodeDigitButtonViewModel : AccessCodeKeyButtonViewModel
    {
        int _value;

        #region Constructors
        public AccessCodeDigitButtonViewModel(int v, ICommand cmd)
            : base(v,cmd)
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
                Text = value.ToString();
                RaisePropertyChanged(() => Value);
                SetAccessKeyCode(value);
            }
        }

        #endregion


    }
}
