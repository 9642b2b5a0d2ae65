/*
 * Tappable gradient box that turns a tap into its own Clicked event.
 */
using System;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class ContentSelectorView : HighlightBoxView
    {
        protected EventHandler _clicked;

        public event EventHandler Clicked
        {
            add { _clicked += value; }
            remove { _clicked -= value; }
        }

        public ContentSelectorView ()
        {
            var clickRecognizer = new TapGestureRecognizer ();

            clickRecognizer.Tapped += (sender, args) => 
            {
                // The sender is the view itself, not the recognizer, and nothing happens when no
                // handler is attached.
                _clicked?.Invoke(this, EventArgs.Empty);
            };

            GestureRecognizers.Add (clickRecognizer);
        }
    }
}
