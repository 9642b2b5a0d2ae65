/*
 * Declares the delegate signatures for navigation-item selection and focus-change events, each
 * taking a sender and its own event-args type.
 */
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public delegate void NavigationItemSelectedEventHandler(object sender, NavigationItemSelectedEventArgs e);
    public delegate void FocusChangedEventHandler(object sender, FocusChangedEventArgs e);
}
