using System;

namespace Sharelink.Infrastructure.Views.Controls
{
    /// <summary>
    /// Carries the new state of a RememberMeCheckbox.
    /// </summary>
    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool isChecked)
        {
            Checked = isChecked;
        }

        public bool Checked { get; }
    }
}
