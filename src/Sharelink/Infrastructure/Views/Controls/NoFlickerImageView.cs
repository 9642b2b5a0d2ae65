using System;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    /// <summary>
    /// An Image whose renderer keeps the old picture until the new one is loaded and reports
    /// where it is tapped.
    /// </summary>
    public class NoFlickerImageView : Image
    {
        public NoFlickerImageView ()
        {
        }

        /// <summary>
        /// Raised by the renderer with the tapped point as fractions of the view's width and
        /// height, from 0 to 1.
        /// </summary>
        public event EventHandler<Point> Tapped;

        public void OnTapped(double x_proportional, double y_proportional)
        {
            Tapped?.Invoke(this, new Point(x_proportional, y_proportional));
        }
    }
}
