using System;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    /// <summary>
    /// The "remember" check box: a button showing its text that toggles Checked on each tap.
    /// Checked binds two-way, so a bound credential flag follows the box.
    /// </summary>
    public class RememberMeCheckbox : Button
    {
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(RememberMeCheckbox), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var box = (RememberMeCheckbox)bindable;
                box.CheckedChanged?.Invoke(box, new CheckedChangedEventArgs((bool)newValue));
            });

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        public RememberMeCheckbox()
        {
            Clicked += (s, e) => Checked = !Checked;
        }

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }
    }
}
