/*
 * Scroll view that moves or stretches a chosen ParallaxView as the content scrolls, running
 * Parallax on every Scrolled event. Scrolling down shifts the view up by 1/2.5 of the scroll
 * distance. On iOS, pulling past the top enlarges the view instead. The file also adds a generic
 * Clamp extension.
 */
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class ParallaxScrollView : AlwaysScrollView
    {
        public static readonly BindableProperty ParallaxViewProperty =
            BindableProperty.Create(nameof(ParallaxView), typeof(View), typeof(ParallaxScrollView));

        /// <summary>
        /// The cached height stays non-positive, and is read again on each scroll, until the view
        /// reports a positive height. After that it is never refreshed.
        /// </summary>
        private double height;

        public ParallaxScrollView() : base()
        {
            Scrolled += (sender, e) => Parallax();
        }

        public View ParallaxView
        {
            get => (View)GetValue(ParallaxViewProperty);
            set => SetValue(ParallaxViewProperty, value);
        }

        public void Parallax()
        {
            // UWP and Android return here, so the non-iOS branch further down runs only on other
            // platforms.
            if (ParallaxView == null || CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.UWP || CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android)
                return;

            // 1: Set the cached height
            if (height <= 0)
            {
                height = ParallaxView.Height;
            }

            // Example: ScrollY 100 gives -(int)40 = -40, so the view moves up 40 at scale 1.
            // ScrollY -50 (overscroll) gives 20, which takes the else branch.
            int newY = -(int)((float)ScrollY / 2.5f);

            if (newY < 0)
            {
                ParallaxView.Scale = 1;

                // 3: Set the new offset
                ParallaxView.TranslationY = newY;
            }
            else
            {
                if (CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
                {
                    // With a cached height of 200 and ScrollY -50, newHeight is 250, Scale is 1.25
                    // and TranslationY is 25. At ScrollY 0, the scale is 1 and the offset is 0.
                    var newHeight = height + (ScrollY * -1);
                    var baseHeight = height;

                    ParallaxView.Scale = newHeight / baseHeight;
                    ParallaxView.TranslationY = -(ScrollY / 2);
                }
                else
                {
                    ParallaxView.Scale = 1;
                    ParallaxView.TranslationY = 0;
                }
            }
        }
    }

    public static class ClampExtension
    {
        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            // Returns min when val is below it, max when val is above it, and val otherwise;
            // 5.Clamp(0, 3) gives 3.
            if (val.CompareTo(min) < 0) return min;
            else if (val.CompareTo(max) > 0) return max;
            else return val;
        }
    }
}
