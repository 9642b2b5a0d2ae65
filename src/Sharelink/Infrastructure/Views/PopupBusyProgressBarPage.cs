/*
 * Shows a white card with a bound title, the current file name, a progress bar and a Cancel link
 * while a long operation runs. The base constructor calls this Initialize. Initialize first lets
 * PopupBusyPage store the view-model as Vm and BindingContext, then builds the controls, each
 * binding by path to that view-model: TitleText, FileName, Progress and CancelUploadCommand. An
 * optional dictionary changes which control property receives the FileName and Progress values.
 * Appearing and disappearing still flip Vm.IsBusy through the base overrides.
 */
#region Using Directives

using System.Collections.Generic;

using Xamarin.Forms;

using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Views.Controls;


#endregion

namespace Sharelink.Infrastructure.Views
{
    #region Using Directives

    #endregion

    public class PopupBusyProgressBarPage : PopupBusyPage
    {
        #region Constructors

        public PopupBusyProgressBarPage(IViewModelBase vm, ProgressBusyMessage busyMessage = null, string isRunningProperty = "", string isEnabledProperty = "", IDictionary<string, BindableProperty> otherBindings = null) : base(vm, busyMessage, isRunningProperty, isEnabledProperty, otherBindings)
        {
        }
        /// <summary>
        /// Goes through the base two-argument constructor, which fills both busy paths with IsBusy.
        /// No binding dictionary is passed, so the default Text and Progress targets are used.
        /// </summary>
        public PopupBusyProgressBarPage(IViewModelBase viewModel, ProgressBusyMessage busyMessage = null) : base(viewModel, busyMessage)
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// A given properties dictionary must contain the "FileName" and "Progress" keys, or the
        /// lookups throw KeyNotFoundException. Without a dictionary, the label's Text and the
        /// bar's Progress are bound instead.
        /// </summary>
        protected override void Initialize(IViewModelBase viewModel, ProgressBusyMessage busyMessage = null, string isRunningProperty = "", string isEnabledProperty = "", IDictionary<string, BindableProperty> properties = null)
        {
            // This call must come first because it assigns Vm, which the title label reads just
            // below. Without it, Vm would still be null at that point.
            base.Initialize(viewModel, busyMessage, isRunningProperty, isEnabledProperty, properties);

			var titleLabel = new Label
			{
				BindingContext = Vm,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				FontAttributes = FontAttributes.Bold
			};
			// The source is the view-model's TitleText. It resolves against Vm, which is set
			// explicitly here as the label's BindingContext.
			titleLabel.SetBinding(Label.TextProperty, "TitleText");
            

			var fileLabel = new Label
			{
				Margin = new Thickness(0, 10, 0, 10),
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				FontAttributes = FontAttributes.None,
				LineBreakMode = LineBreakMode.MiddleTruncation
			};
			fileLabel.SetBinding(properties != null ? properties["FileName"] : Label.TextProperty, "FileName");
			
			// Built by the helper so that the same dictionary rule chooses the bar's target
			// property.
			var progressBar = InitializeProgressBar(properties);
                
			var cancelButton = new Controls.HyperlinkButton
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				IsUpperCase = true,
				TextColor = SharelinkApp.GetColor("PrimaryDark"),
				HorizontalOptions = LayoutOptions.End,
				FontAttributes = FontAttributes.None,
				Margin = new Thickness(0, 10, 0, 10),
				Text = "Cancel"
			};
			// Tapping Cancel runs the view-model's CancelUploadCommand. The button's enabled state
			// follows that command's CanExecute.
			cancelButton.SetBinding(Button.CommandProperty, "CancelUploadCommand");

			// A fixed 300 by 150 card with 25 units of padding, centred in the popup. Its children
			// stack top to bottom in the order listed.
			var content = new StackLayout
			{
				Padding = 25,
                BackgroundColor = Color.White,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				WidthRequest = 300,
				HeightRequest = 150,
				Children =
				{
                    titleLabel,
					fileLabel,
                    progressBar,
					cancelButton
				}
			};

			Content = content;

		}

		/// <summary>
		/// The bar's target property comes from properties["Progress"] (Progress when no dictionary is given) and is bound to the
		/// view-model's "Progress". Xamarin's ProgressBar expects values from 0 to 1.
		/// </summary>
		private Xamarin.Forms.ProgressBar InitializeProgressBar(IDictionary<string, BindableProperty> properties)
		{
			// The HeightRequest of 10 keeps the bar a thin strip. Its 10-unit top and bottom
			// margins match the spacing of the file label.
			var progressBar = new Xamarin.Forms.ProgressBar
			{
				Margin = new Thickness(0,10,0,10),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent,
				HeightRequest = 10
			};
			progressBar.SetBinding(properties != null ? properties["Progress"] : Xamarin.Forms.ProgressBar.ProgressProperty, "Progress");

            return progressBar;
		}

		/// <summary>
		/// Only calls the base, so the IsBusy true/false switching in PopupBusyPage still runs. The
		/// same holds for OnAppearing below.
		/// </summary>
		protected override void OnDisappearing()
		{
            base.OnDisappearing();

		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        #endregion
    }
}
