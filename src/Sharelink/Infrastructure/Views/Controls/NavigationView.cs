/*
 * Content view with a NavigationItemSelected event. Callers raise it through
 * OnNavigationItemSelected, passing the selected index in NavigationItemSelectedEventArgs.
 */
using System;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class NavigationView : ContentView
    {
        public event NavigationItemSelectedEventHandler NavigationItemSelected;

        public void OnNavigationItemSelected(NavigationItemSelectedEventArgs e)
        {
            NavigationItemSelected?.Invoke(this, e);
        }

        public NavigationView()
        {
        }
    }

    public class NavigationItemSelectedEventArgs : EventArgs
    {
        public int Index { get; set; }      
    }
}
