/*
 * Drives the HDMI window button from two session events: window updates set IsSharing, whose base
 * setter picks the button state from the current IsFullScreen, and full-screen updates store
 * IsFullScreen and pick the state again by the same rule. Both handlers clear IsBusy, which the
 * base Start and Stop set, and Dispose detaches the handlers that the constructor attached.
 */
using Lanterex;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.ViewModels;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.ViewModels
{
    /// <summary>
    /// HDMI window button; its state follows server window and full-screen events.
    /// </summary>
    public class HdmiWindowViewModel : LocalHdmiViewModel
    {
        public override ShareActionType ShareableType { get { return ShareActionType.HdmiWindow; } }

        public HdmiWindowViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel p) : base(d, p)
        {
            Title = "OFF";
            SubTitle = "HDMI Window";
            Locator.Current.SessionParent.HdmiWindowUpdated += SessionParent_HdmiUpdated;
            Locator.Current.SessionParent.FullScreenUpdated += Data_OnFullScreenUpdate;
        }

        /// <summary>
        /// Each window update sets IsSharing from the event's value.
        /// </summary>
        void SessionParent_HdmiUpdated(object sender, bool e)
        {
            IsSharing = e;
            IsBusy = false;
        }

        void Data_OnFullScreenUpdate(object sender, bool isFullScreen)
        {
            IsFullScreen = isFullScreen;
            // Example: shared with full screen reported on gives OnAndHot, and shared with it off
            // gives OnAndCool, both titled "ON"; not shared gives Off and "OFF".
            if (IsSharing && !IsFullScreen)
            {
                HdmiState = HdmiButtonState.OnAndCool;
            }
            else if (IsFullScreen && IsSharing)
            {
                HdmiState = HdmiButtonState.OnAndHot;
            }
            else
            {
                HdmiState = HdmiButtonState.Off;
            }
            IsBusy = false;
        }

        public override void Dispose()
        {
            // Clearing IsSharing first drives HdmiState to Off through the base setter.
            IsSharing = false;
            IsFullScreen = false;
            Locator.Current.SessionParent.HdmiWindowUpdated -= SessionParent_HdmiUpdated;
            Locator.Current.SessionParent.FullScreenUpdated -= Data_OnFullScreenUpdate;
        }
    }
}
