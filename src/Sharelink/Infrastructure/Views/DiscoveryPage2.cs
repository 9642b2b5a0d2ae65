/*
 * Hosts the discovery screen. The page has no navigation bar and shows a DiscoveryFilterContainer.
 * While it is visible, it listens for context-menu messages and shows each menu as a popup. On
 * appearing, it notifies the view model, applies safe-area padding on one iOS model, and starts
 * discovery on a background worker. When that work finishes, it sorts the results descending by
 * the first sort item. On disappearing, it undoes the message registration and notifies the view
 * model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Lanterex.Platform;
using Lanterex.Platform.Messaging;
using Platform = Lanterex.Platform.Abstractions.Platform;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Toolkit.Services;

namespace Sharelink.Infrastructure.Views
{
	public class DiscoveryPage2 : ContentPage
	{
		IDiscoveryViewModel Vm => Locator.Current.Discovery;

		public DiscoveryPage2()
		{
			NavigationPage.SetHasBackButton(this, false);
			NavigationPage.SetHasNavigationBar(this, false);

			// Only the model string matched here gets the dark background and the safe area; other
			// iOS devices and other platforms get a transparent background.
			if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
			{
				if (CrossDevice.Current.Info.Model.Equals("iPhone X/Xs/Xsm/Xr"))
				{
					this.BackgroundColor = SharelinkApp.GetColor ("PrimaryDark");
					this.On<iOS>().SetUseSafeArea(true);
				} else {
					this.BackgroundColor = Color.Transparent;
				}
			} else {
				this.BackgroundColor = Color.Transparent;
			}
			BindingContext = Vm;

			Content = new DiscoveryFilterContainer();
		}

		private async void ShowRowCardContextMenu(MoreContextMenuPopupPage x)
		{
			// On iOS, any open popups are closed first, and a failure there is ignored so the new
			// menu is still pushed.
			if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
				{ 
				try
				{
					await NavigationService.PopAllPopupAsync(true);
				}
				catch (Exception)
				{

				}
			}
			await NavigationService.PushPopupAsync(x, true);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			// This pairs with the registration in OnAppearing, so menus do not open while the page
			// is hidden and the handler is not registered twice.
			CrossMessaging.Current.Unregister<MoreContextMenuPopupPage>(this);
			((Sharelink.Plugin.Abstractions.ViewModelBase)Vm).OnDisappearing();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			CrossMessaging.Current.Register<MoreContextMenuPopupPage>(this, ShowRowCardContextMenu);
			((Sharelink.Plugin.Abstractions.ViewModelBase)Vm).OnAppearing();
			if (CrossDevice.Current.Info.Platform == Lanterex.Platform.Abstractions.Platform.iOS &&
				CrossDevice.Current.Info.Model.Equals("iPhone X/Xs/Xsm/Xr"))
			{
				// The top inset is replaced by a fixed 23 and the bottom by 0 before the insets
				// are used as page padding.
				var infoView = this.On<iOS>().SafeAreaInsets();
				infoView.Top = 23;
				infoView.Bottom = 0;
				this.Padding = infoView;
			}
			Vm.CurrentPosition = 0;
			// The start command and resume run off the UI thread, followed by a two-second pause;
			// the completed handler sorts only after that whole delegate returns.
			BackgroundWorker w = new BackgroundWorker();
			w.DoWork += (ss, ee) => {
				Vm.StartCommand.Execute(null);
				Vm.Resume();
				System.Threading.Thread.Sleep(2000);
			};
			w.RunWorkerCompleted += (ss, ee) => { 
				Vm.SelectedSortItem = Vm.SortItems.FirstOrDefault();
				Vm.SelectedSortDirection = SortDirection.Descending;
				Vm.SortCommandWithDirection.Execute(null);
			};
			w.RunWorkerAsync();
		}
	}
}
