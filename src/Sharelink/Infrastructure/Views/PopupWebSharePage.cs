/*
 * Builds the bottom part of a page based on ContentPageBase<WebShareViewModel>: a label, a
 * checkbox and a footer text for turning WebView on or off. The checkbox's Checked state is bound
 * to IsEnabledChecked, and every CheckedChanged passes the new value to WebShareCommand. Each
 * control and the bottom view are created on first access and then cached. OnAppearing calls the
 * view model's Init each time the page is shown.
 */
using System.Collections.Generic;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using CheckedChangedEventArgs = Sharelink.Infrastructure.Views.Controls.CheckedChangedEventArgs;
using Xamarin.Forms;
using Sharelink.Infrastructure.ViewModels;

namespace Sharelink.Infrastructure.Views
{
	public class PopupWebSharePage : ContentPageBase<WebShareViewModel>
	{
		#region User Controls
		SharelinkLabel _enableWebShareLabel;
		/// <summary>
		/// Built once on first read; the font size is Medium on phones and Large on every other
		/// idiom.
		/// </summary>
		SharelinkLabel EnableWebShareLabel
		{
			get
			{
				if (_enableWebShareLabel is null)
				{
					_enableWebShareLabel = new SharelinkLabel
					{
						Text = "Enable WebView",
						HorizontalOptions = LayoutOptions.Start,
						VerticalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						TextColor = Color.Black,
						FontSize = Device.Idiom == TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Medium, typeof(SharelinkLabel)) : Device.GetNamedSize(NamedSize.Large, typeof(SharelinkLabel))

					};
				}
				return _enableWebShareLabel;
			}
		}

		SharelinkLabel _footerLabel;
		/// <summary>
		/// Same lazy pattern as the label above; Small font on phones, Large on every other idiom.
		/// </summary>
		SharelinkLabel FooterLabel
		{
			get
			{
				if (_footerLabel is null)
				{
					_footerLabel = new SharelinkLabel
					{
						Text = "WebView allows users to remotely view meeting content through a web portal.",
						HorizontalOptions = LayoutOptions.Start,
						VerticalOptions = LayoutOptions.FillAndExpand,
						BackgroundColor = Color.White,
						TextColor = Color.Black,
						FontSize = Device.Idiom == TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Small, typeof(SharelinkLabel)) : Device.GetNamedSize(NamedSize.Large, typeof(SharelinkLabel))
					};
				}

				return _footerLabel;
			}
		}

		ContentView _bottomView;
		RememberMeCheckbox _enableWebSharecheckBox;
		/// <summary>
		/// Built once, so the binding and the CheckedChanged handler are attached only a single
		/// time. The binding path is the text "IsEnabledChecked", resolved against the checkbox's
		/// binding context.
		/// </summary>
		RememberMeCheckbox EnableWebSharecheckBox
		{
			get
			{
				if (_enableWebSharecheckBox is null)
				{
					_enableWebSharecheckBox = new RememberMeCheckbox();
					_enableWebSharecheckBox.SetBinding(RememberMeCheckbox.CheckedProperty, nameof(_webShareViewModel.IsEnabledChecked));
					_enableWebSharecheckBox.CheckedChanged += EnableWebSharecheckBox_CheckedChanged;
				}

				return _enableWebSharecheckBox;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Kept as a field so the event handler and OnAppearing can reach the view model directly.
		/// </summary>
		WebShareViewModel _webShareViewModel;

		public PopupWebSharePage(WebShareViewModel viewModel, bool isFromDiscoveryPage = false) : base(viewModel, isFromDiscoveryPage)
		{
			_webShareViewModel = viewModel;
		}

		#endregion

		#region Event Handlers
		/// <summary>
		/// Passes the new checked state as the command parameter; the command decides what to do
		/// with true or false.
		/// </summary>
		void EnableWebSharecheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
		{
			_webShareViewModel.WebShareCommand.Execute(e.Checked);
		}
		#endregion

		#region Override Methods
		protected override View BottomView
		{
			get
			{
				if (_bottomView is null)
				{
					_bottomView = new ContentView { BackgroundColor = Color.White };
					var scollView = new ScrollView
					{
						Padding = SharelinkApp.Size.GetSize(new List<Thickness>
						{
							new Thickness(40),
							new Thickness(40),
							new Thickness(20),
							new Thickness(20),
						})
					};

					_bottomView.Content = scollView;
					// With AbsoluteLayoutFlags.All every Rectangle value is a share of the
					// layout's size. Example for the divider lines: width 0.9 in a 1000-wide
					// layout is 900, and x 0.35 places the left edge at 0.35 × (1000 − 900) = 35.
					// The two thin BoxViews at y 0.14 and 0.26 frame the row that holds the label
					// and the checkbox.
					var layout = new AbsoluteLayout
					{
						Children =
						{
							{ new BoxView{ BackgroundColor = Color.FromHex("#EBF1FA"), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HeightRequest = SharelinkApp.Size.GetSize(new List<double>
							{
								1,
								1,
								0.5,
								0.5,
							}) },
							new Rectangle(0.35, 0.14, 0.9, 0.003), AbsoluteLayoutFlags.All },


							{ EnableWebShareLabel, new Rectangle(SharelinkApp.Size.GetSize(new List<double>
							{
								0.2,
								0.2,
								0.2,
								0.2,
							}), SharelinkApp.Size.GetSize(new List<double>
							{
								0.22,
								0.22,
								0.2,
								0.2,
							}), SharelinkApp.Size.GetSize(new List<double>
							{
								0.5,
								0.5,
								0.5,
								0.5,
							}),SharelinkApp.Size.GetSize(new List<double>
							{
								0.15,
								0.15,
								0.15,
								0.15,
							})), AbsoluteLayoutFlags.All },
							{ EnableWebSharecheckBox, new Rectangle(0.8, 0.15, 0.1, 0.15), AbsoluteLayoutFlags.All },

							{ new BoxView{ BackgroundColor = Color.FromHex("#EBF1FA"), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, HeightRequest = SharelinkApp.Size.GetSize(new List<double>
							{
								1,
								1,
								0.5,
								0.5,
							}) },
							new Rectangle(0.35, 0.26, 0.9, 0.003), AbsoluteLayoutFlags.All },

							{ FooterLabel, new Rectangle(SharelinkApp.Size.GetSize(new List<double>
							{
								0.22,
								0.22,
								0.2,
								0.2,
							}), SharelinkApp.Size.GetSize(new List<double>
							{
								0.93,
								0.93,
								0.84,
								0.84,
							}), SharelinkApp.Size.GetSize(new List<double>
							{
								0.6,
								0.6,
								0.6,
								0.6,
							}),SharelinkApp.Size.GetSize(new List<double>
							{
								0.07,
								0.07,
								0.16,
								0.16,
							})), AbsoluteLayoutFlags.All },
						}
					};

					_bottomView.Content = layout;
				}
				return _bottomView;
			}
		}
		#endregion

		/// <summary>
		/// Init runs after the base handler each time the page appears, not only the first time.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			_webShareViewModel.Init();
		}
	}
}
