/*
 * Shows a dark, rounded popup with a spinning activity indicator and a caption while the
 * view-model reports it is busy. The base PopupBusyPage constructor replaces empty binding paths
 * with "IsBusy", stores the view-model as Vm and BindingContext, and then calls the overridden
 * Initialize, which builds the whole layout. PopupBusyPage sets Vm.IsBusy to true on appearing and
 * false on disappearing, so with the default paths the indicator spins while the popup is on
 * screen.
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

    public class PopupBusyIndicatorPage : PopupBusyPage
    {
        #region Constructors

        public PopupBusyIndicatorPage(IViewModelBase viewModel, ProgressBusyMessage busyMessage = null, string isRunningProperty = "", string isEnabledProperty = "", IDictionary<string, BindableProperty> properties = null) : base(viewModel, busyMessage, isRunningProperty, isEnabledProperty, properties)
        {
        }
        /// <summary>
        /// Calls with exactly two arguments resolve here rather than to the optional-parameter
        /// overload, because C# prefers the candidate that fills in no defaults. Both paths end up
        /// binding to IsBusy.
        /// </summary>
        public PopupBusyIndicatorPage(IViewModelBase viewModel, ProgressBusyMessage busyMessage): this(viewModel, busyMessage, "IsBusy", "IsBusy")
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Runs from inside the base constructor, before this class's constructor body. Field
        /// initializers such as _title have already run by then.
        /// </summary>
        protected override void Initialize(IViewModelBase viewModel, ProgressBusyMessage busyMessage = null, string isRunningProperty = "", string isEnabledProperty = "", IDictionary<string, BindableProperty> properties = null)
        {
            base.Initialize(viewModel, busyMessage, isRunningProperty, isEnabledProperty, properties);

            _busyMessage = busyMessage;
            if (_busyMessage == null)
            {
                // A null message falls back to this caption. The text is copied into the label
                // once, so later changes to the message object are not shown.
                _busyMessage = new ProgressBusyMessage() { Text = "Connecting..." };
            }
						
			var busyIndicator = new ActivityIndicator
			{
				BackgroundColor = Color.Transparent,
				Color = Color.White
			};
			// Both paths resolve against the page's BindingContext, which is the view-model set by
			// base.Initialize above.
			busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, isRunningProperty);
			busyIndicator.SetBinding(ActivityIndicator.IsEnabledProperty, isEnabledProperty);

			// The backdrop and the stack share the grid's single cell, so the stack is drawn over
			// the rounded backdrop added before it.
			var content = new Grid
			{
				Padding = 0,
                BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				HeightRequest = SharelinkApp.Size.GetSize(120, 180),
				WidthRequest = SharelinkApp.Size.GetSize(140, 190),
				Children =
				{
					new Controls.Circle
					{
						CornerRadius = 7,
						BackgroundColor = Color.FromHex("#AA1C1E20"),
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand
					},
					new StackLayout
					{
						HorizontalOptions = LayoutOptions.Center,
						VerticalOptions = LayoutOptions.Center,
						Padding = 0,
						Spacing = 10,
						Children =
						{
							busyIndicator,
							new Controls.SharelinkLabel
							{
								LineBreakMode = LineBreakMode.WordWrap,
								Text = _busyMessage.Text,
                                FontSize = SharelinkApp.Font.GetNamedSize(typeof(Xamarin.Forms.Label), NamedSize.Micro, NamedSize.Medium),
								TextColor = Color.White,
								BackgroundColor = Color.Transparent,
							    HorizontalTextAlignment = TextAlignment.Center,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand
							}
						},
					},

				}
			};

			Content = content;

		}
        #endregion

        #region Fields

        /// <summary>
        /// Holds either the caller's message or the default created when it is null.
        /// </summary>
        private ProgressBusyMessage _busyMessage;

        private string _title = string.Empty;

        #endregion
    }
}
