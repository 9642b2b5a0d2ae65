/*
 * Row cell for the device page's saved-credential list. It sets the app's default cell height,
 * wraps a single card, created on first access, in a white stack layout, and records the row's
 * device view model each time the cell appears.
 */
using Sharelink.Data.Abstractions.ViewModels;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    internal class SavedCredentialsForDeviceViewCell : ViewCell
    {
        SavedCredentialsForDeviceCardContentView _card;
        private IDiscoveredDeviceViewModel _device;

        public SavedCredentialsForDeviceViewCell()
        {
            Height = SharelinkApp.ViewCells.DefaultHeight;
            var layout = new StackLayout()
            {
                BackgroundColor = Color.White,
                Spacing = 5,
                Padding = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            layout.Children.Add(Card);

            // set the view
            View = layout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The as-cast leaves _device null when the row's binding context is not a device view
            // model.
            _device = BindingContext as IDiscoveredDeviceViewModel;
        }

        SavedCredentialsForDeviceCardContentView Card
        {
            get
            {
                if (_card == null)
                {
                    _card = new SavedCredentialsForDeviceCardContentView();
                }
                return _card;
            }
        }
    }
}
