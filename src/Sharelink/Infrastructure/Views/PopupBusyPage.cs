#region Using Directives

using Rg.Plugins.Popup.Pages;

using Sharelink.Data.Abstractions.ViewModels;

using System.Collections.Generic;

using Xamarin.Forms;

#endregion

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Base for busy popups. It binds the page to the view-model and raises IsBusy for as long as
    /// the popup is on screen. Neither the back button nor a tap outside can close it, so the code
    /// that opened it must also remove it.
    /// </summary>
    public abstract class PopupBusyPage : PopupPage
    {
        #region Constructors

        /// <summary>
        /// Empty or null property names fall back to "IsBusy" before Initialize runs, so overrides
        /// never receive an empty binding path.
        /// </summary>
        public PopupBusyPage(IViewModelBase viewModel, ProgressBusyMessage busyMessage = null, string isRunningProperty = "", string isEnabledProperty = "", IDictionary<string, BindableProperty> properties = null)
        {
            // See if caller did not pass isRunningProperty
            if (string.IsNullOrEmpty(isRunningProperty))
            {
                isRunningProperty = "IsBusy";
            }

            // See if caller did not pass isEnabledProperty
            if (string.IsNullOrEmpty(isEnabledProperty))
            {
                isEnabledProperty = "IsBusy";
            }

            // A virtual call from the constructor. Derived overrides run before their own
            // constructor bodies.
            Initialize(viewModel, busyMessage, isRunningProperty, isEnabledProperty, properties);
        }
        public PopupBusyPage(IViewModelBase viewModel, ProgressBusyMessage busyMessage = null): this(viewModel, busyMessage, "IsBusy", "IsBusy")
        {
        }

        #endregion

        #region Protected Methods

        protected virtual void Initialize(IViewModelBase viewModel, ProgressBusyMessage busyMessage = null, string isRunningProperty = "", string isEnabledProperty = "", IDictionary<string, BindableProperty> properties = null)
        {
            Vm = viewModel;
			BindingContext = Vm;
        }
        #endregion
		#region Properties

        /// <summary>
        /// Gets or sets the view-model for the popup page
        /// </summary>
        protected IViewModelBase Vm { get; set; }

		#endregion
		#region Events

        /// <summary>
        /// Called when a page is appearing on the screen.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Raised after the base call so that bindings to IsBusy, such as the spinner, start
            // once the page is showing.
            Vm.IsBusy = true;
        }

        /// <summary>
        /// Called when a page is disappearing from the screen.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Cleared on every disappearance, even if some other code had set IsBusy for its own
            // reasons.
            Vm.IsBusy = false;
        }
        /// <summary>
        /// Called when the back button is pressed.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //Return true if you don't want to close this popup page when a back button is pressed
            return true;
        }

        // Invoked when background is clicked
		protected override bool OnBackgroundClicked()
		{
			// Return false if you don't want to close this popup page when outside area is clicked
			return false;
		}


		#endregion

    }
}
