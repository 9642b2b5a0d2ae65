/*
 * Toggles full-screen HDMI on the connected device over the websocket, reusing the ON/OFF button
 * logic of the local HDMI base. Start and Stop send the request, set the local flags at once, then
 * wait a second. The session's full-screen report later overwrites IsSharing and HdmiState with
 * what the device says and clears IsBusy. The handler is subscribed in the constructor and removed
 * only in Dispose, so Dispose must run to release this instance from the session parent.
 */
using System;
using System.Threading.Tasks;
using Lanterex;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.ViewModels;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.ViewModels
{
    public class HdmiFullScreenViewModel : LocalHdmiViewModel, IHdmiFullscreenViewModel
    {
        public HdmiFullScreenViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel p) : base(d, p)
        {
            Title = "OFF";
            SubTitle = "HDMI Fullscreen";
            Locator.Current.SessionParent.FullScreenUpdated += SessionParent_OnFullScreenUpdate;
        }

        private void SessionParent_OnFullScreenUpdate(object sender, bool isFullScreen)
        {
            IsSharing = isFullScreen;

            // This replaces the state the base IsSharing setter just picked: a reported "on"
            // always shows OnAndCool here, even when IsFullScreen is true.
            if (IsSharing)
            {
                HdmiState = HdmiButtonState.OnAndCool;
            }
            else
            {
                HdmiState = HdmiButtonState.Off;
            }
            // The device report ends any pending operation, so the busy flag is cleared here
            // whatever the reported value.
            IsBusy = false;
        }

        public override async Task<bool> Start()
        {
            await Socket.SendMessage(Data.Abstractions.Websocket.MessageCenter.Message.SetFullScreenHdmi(true));
            // IsSharing is set before IsFullScreen, so the base setter still sees the old
            // IsFullScreen; starting from off that gives OnAndCool, not OnAndHot.
            IsSharing = true;
            IsFullScreen = true;
            await Task.Delay(1000);
            // The result is the flag after the one-second wait, so a device report of false that
            // arrives during the wait makes Start return false.
            await Task.FromResult(IsSharing);
            return IsSharing;
        }

        public override async Task Stop()
        {
            // Stopping when not sharing sends nothing.
            if (IsSharing == false)
            {
                return;
            }
            await Socket.SendMessage(Data.Abstractions.Websocket.MessageCenter.Message.SetFullScreenHdmi(false));
            IsSharing = false;
            IsFullScreen = false;
            await Task.Delay(1000);
            await Task.FromResult(IsSharing);
        }

        public override ShareActionType ShareableType => ShareActionType.HdmiFullscreen;

        public override void Dispose()
        {
            // The base Dispose is not called; unsubscribing here is what detaches this instance.
            IsSharing = false;
            IsFullScreen = false;
            Locator.Current.SessionParent.FullScreenUpdated -= SessionParent_OnFullScreenUpdate;
        }
    }
}
