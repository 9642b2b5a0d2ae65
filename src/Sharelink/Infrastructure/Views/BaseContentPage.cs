/*
 * Gives derived pages a shared reaction to a ConnectionClosedMessage: while a page is showing it
 * is registered for the message, and on receipt the status is logged and handled on the main
 * thread. Handling shows an alert for six known statuses, calls the CleanUp hook, pops the modal,
 * disposes the view-model data parent and replaces the main page with either ELSPinPage or
 * DiscoveryPage2, depending on Settings.Current.WorkflowConnection. The shared
 * Settings.Current.HasSessionEndedEventHandledByUI flag ensures one handling per ended session. A
 * page not opened from discovery that appears while not connected runs the same handling at once,
 * using the stored ConnectionClosedStatus.
 */
using System;
using System.Threading.Tasks;
using Lanterex.Platform.Messaging;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Messages;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Plugin.Utility;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public abstract class BaseContentPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor; when true, OnAppearing always registers for messages and
        /// skips the not-connected check.
        /// </summary>
        readonly bool _isFromDiscoveryPage;

        string _dialogMessage;

        public bool IsFromDiscoveryPage => _isFromDiscoveryPage;

        public BaseContentPage(bool isFromDiscoveryPage = false)
        {
            _isFromDiscoveryPage = isFromDiscoveryPage;
        }

        protected string DialogMessage => _dialogMessage;

        protected string DialogTitle => "Session Ended";

        private string Mod_Username { get; set; }

        /// <summary>
        /// Returns the title and sets _dialogMessage as a side effect, so DialogMessage is only
        /// meaningful after this call. A moderator name that is empty or equal to "Unknown" falls
        /// back to the generic moderator text.
        /// </summary>
        protected string GetConnectionStatusDialogTitle(ConnectionClosedIdentity status)
        {
            string title = string.Empty;
            switch ( status )
            {
                case ConnectionClosedIdentity.CloseDuringAuthWizard:
                case ConnectionClosedIdentity.CloseWhileConnecting:
                    title = "Session Ended";
                    _dialogMessage = "You have been disconnected from the ShareLink Pro device.";
                    break;
                case ConnectionClosedIdentity.ClosedByModerator:
                    title = "Session Ended";
                    if ( string.IsNullOrEmpty(Mod_Username) || Mod_Username == "Unknown" )
                    {
                        _dialogMessage = "You have been disconnected by the moderator from the session";
                    }
                    else
                    {
                        _dialogMessage = Message.YouHaveBeenDisconnectedByModeratorFromActiveSession(Mod_Username);
                    }

                    break;
                case ConnectionClosedIdentity.LostConnection:
                    title = "Lost Connection";
                    _dialogMessage = Message.YouHaveBeenDisconnected;
                    break;
                case ConnectionClosedIdentity.ExpoMode:
                    title = "Session Ended";
                    _dialogMessage = "The session has ended because an administrator has enabled Expo mode.";
                    break;
                case ConnectionClosedIdentity.ClosedByServerForSystemReset:
                    title = "Session Ended";
                    _dialogMessage = "The system settings have been reset. Please try reconnecting or contact your administrator.";
                    break;
                default:
                    CrossUtility.Current.DebugLogger.Error(new NotImplementedException($"ConnectionClosedIdentity: {status.ToString()}"));
                    break;
            }

            return title;
        }

        /// <summary>
        /// Skips everything while the external media flag is set; otherwise the status is traced
        /// and handled on the main thread. Subclasses may override this to react differently.
        /// </summary>
        protected virtual void OnConnectionStatus(ConnectionClosedIdentity status)
        {
            if ( SharelinkApp.Media.IsExternalMediaAppLaunched )  // If this page is not top of navigation
            {                       
                return;
            }

            var message = $"OnConnectionStatus() ConnectionClosedIdentity:{status}";
            CrossUtility.Current.DebugLogger.Trace(Data.Abstractions.Enums.LogLevel.Content, message);
            
            Device.BeginInvokeOnMainThread(async () =>
            {
                await HandleSessionEnded(status);
            });
        }

        /// <summary>
        /// Stores the moderator info before handling, because the dialog text is built from it.
        /// </summary>
        private void OnConnectionClosed(ConnectionClosedMessage conInfo)
        {
            Mod_Username = conInfo.DisconnectedByModeratorInfo;
            OnConnectionStatus(conInfo.ConnectStatus);
        }

        /// <summary>
        /// This method is special handling for the case of app relaunch
        /// We don't need below handling for the supported case which is tested by BVT/DVT/Beta
        /// This handling protect crash in the rare case
        /// </summary>
        async Task EndSessionOnAppearing()
        {
            // Mod_Username is not refreshed on this path, so a ClosedByModerator status uses
            // whatever value is already held, or the generic message if none.
            var conClosedInfo = Settings.Current.ConnectionClosedStatus;
            await HandleSessionEnded(conClosedInfo);
        }

        /// <summary>
        /// Of the listed statuses, only these six show an alert; any other status still runs
        /// CleanUp and the navigation.
        /// </summary>
        private async Task HandleSessionEnded(ConnectionClosedIdentity status)
        {
            if ( Settings.Current.HasSessionEndedEventHandledByUI )  // If we already take actions for this session ended event, don't show User alert dialog.
            {                       
                return;
            }
            // Set before the alert, CleanUp and navigation so that re-entrant calls during the
            // awaits return early.
            Settings.Current.HasSessionEndedEventHandledByUI = true;

            if ( (status == ConnectionClosedIdentity.CloseDuringAuthWizard)
                || (status == ConnectionClosedIdentity.ExpoMode)
                || (status == ConnectionClosedIdentity.LostConnection)
                || (status == ConnectionClosedIdentity.ClosedByModerator)
                || (status == ConnectionClosedIdentity.ClosedByServerForSystemReset)
                || (status == ConnectionClosedIdentity.CloseWhileConnecting) )
            {
                var title = GetConnectionStatusDialogTitle(status);
                await DisplayAlert(title, DialogMessage, "OK");
            }

            // CleanUp runs after the alert is dismissed and before the modal pop, so subclasses
            // release their resources while the page is still on the stack.
            CleanUp();

            await Toolkit.Services.NavigationService.PopModalAsync(Navigation, true);

            ViewModels.Locator.Current.DisposeDataParent();

            // After the pop, the main page is replaced with a new navigation root: ELSPinPage when
            // WorkflowConnection is set, otherwise DiscoveryPage2.
            if ( Settings.Current.WorkflowConnection )
            {
                await Toolkit.Services.NavigationService.SetMainPage(Application.Current.MainPage.Navigation, new AppNavigationPage(new ELSPinPage()), true, true);
            }
            else
            {
                await Toolkit.Services.NavigationService.SetMainPage(Application.Current.MainPage.Navigation, new AppNavigationPage(new DiscoveryPage2()), true, true);
            }
        }

        /// <summary>
        /// Overridden for sub class to do cleanup when session ended.
        /// </summary>
        protected virtual void CleanUp() { }

        protected override async void OnAppearing()
        {
            // A page not opened from discovery that finds no device connection ends the session
            // immediately instead of listening for messages.
            if ( !IsFromDiscoveryPage && !Settings.Current.IsConnectedToDevice )
            {
                await EndSessionOnAppearing();
            }
            else
            {
                CrossMessaging.Current.Register<ConnectionClosedMessage>(this, OnConnectionClosed);
            }
        }

        /// <summary>
        /// Unregisters on every disappearance, including when OnAppearing took the end-session path
        /// and never registered.
        /// </summary>
        protected override void OnDisappearing()
        {
            CrossMessaging.Current.Unregister<ConnectionClosedMessage>(this, OnConnectionClosed);
        }
    }
}
