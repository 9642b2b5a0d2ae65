/*
 * ListView built with the RecycleElement caching strategy, which reuses cells while scrolling. It
 * gets a white background on UWP and Android only.
 */
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls
{
    public class NonScrollableListView : ListView
    {
        public NonScrollableListView() : 
            base(ListViewCachingStrategy.RecycleElement)
        {
            if(CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.UWP || CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.Android)
            {
                BackgroundColor = Color.White;
            }
        }
    }
}
