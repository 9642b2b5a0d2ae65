/*
 * Transparent HyperlinkButton that also carries a bindable Role value, which defaults to the
 * enum's default value.
 */
using Sharelink.Data.Abstractions.Enums;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class RoleButton : HyperlinkButton
    {
        public RoleButton() : base()
        {

        }

        public Role Role
        {
            get
            {
                return (Role)GetValue(RoleProperty);
            }
            set
            {
                SetValue(RoleProperty, value);
            }
        }

        /// <summary>
        /// Has an empty body, so changing Role alters nothing on the button; the value is only
        /// stored.
        /// </summary>
        static void OnRolePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        public static readonly BindableProperty RoleProperty =
            BindableProperty.Create(nameof(Role), typeof(Role), typeof(RoleButton), default(Role), BindingMode.Default, null, OnRolePropertyChanged);
    }
}
