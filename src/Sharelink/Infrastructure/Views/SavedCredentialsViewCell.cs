/*
 * Serves as the item cell for the saved-credentials list. Each cell holds one lazily created
 * SavedCredentialsCardContentView and passes its device view model to that card whenever its
 * binding context changes. This matters because the list recycles cells and rebinds them to other
 * devices.
 */
using Xamarin.Forms;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.Views
{
    internal class SavedCredentialsViewCell : ViewCell
    {
        SavedCredentialsCardContentView _card;
        IDiscoveredDeviceViewModel _device;
        public SavedCredentialsViewCell()
        {
            // Starts from the app-wide default cell height. The list uses uneven rows, so the
            // content may change this.
            Height = SharelinkApp.ViewCells.DefaultHeight;

            var container = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Spacing = 5,
                Padding = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    Card
                }
            };
            View = container;
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null context, which can happen while a cell is being recycled, is ignored. A
            // context that is not an IDiscoveredDeviceViewModel becomes null after the as-cast and
            // is still passed to the card.
            if (BindingContext != null)
            {
                var vm = BindingContext as IDiscoveredDeviceViewModel;
                _device = vm;
                Card.SetDiscoveredDeviceViewModel(vm);
            }
        }
        /// <summary>
        /// Reads the binding context again when the cell appears, so _device matches the current
        /// item.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _device = BindingContext as IDiscoveredDeviceViewModel;
        }
        /// <summary>
        /// The card is created on first use in the constructor, and that same instance is reused
        /// for every later binding.
        /// </summary>
        SavedCredentialsCardContentView Card
        {
            get
            {
                if (_card == null)
                {
                    _card = new SavedCredentialsCardContentView();
                }
                return _card;
            }
        }
    }
}
