/*
 * One display slot of the access-code entry. It holds a fixed index, the digit text shown and a
 * colour string, and raises a property-change notification whenever any of them is set.
 */
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.ViewModels
{
    public class AccessCodeFieldViewModel : ViewModelBase, IAccessCodeField
    {
        private int _index;
        private string _text = string.Empty;
        /// <summary>
        /// Starts as "000000", the same value the keypad view model writes back when a slot is
        /// cleared.
        /// </summary>
        private string _color = "000000";

        public AccessCodeFieldViewModel(int i)
        {
            // Index has a private setter and is set only here, so a field keeps its position for
            // its whole life.
            Index = i;
        }

        public int Index
        {
            get
            {
                return _index;
            }
            private set
            {
                _index = value;
                RaisePropertyChanged(() => Index);
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                RaisePropertyChanged(() => Text);
            }
        }

        public string Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
                RaisePropertyChanged(() => Color);
            }
        }

    }
}
