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
        /// The event's value is ignored: each window update flips IsSharing, so a missed or
        /// repeated event leaves it inverted.
        /// </summary>
        void SessionParent_HdmiUpdated(object sender, bool e)
        {
            if (IsSharing)
            {
                IsSharing = false;
            }
            else
            {
                IsSharing = true;
            }
            IsBusy = false;
        }

        void Data_OnFullScreenUpdate(object sender, bool isFullScreen)
        {
            IsFullScreen = isFullScreen;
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

        public override void OnMessageReceived(Data.Abstractions.Websocket.IMessageEventArgs e)
        {
            base.OnMessageReceived(e);

            // On SayHello, the session event handlers are removed, so later window and full-screen
            // updates no longer reach this instance.
            if (e.MessageType == Data.Abstractions.Websocket.MessageType.register)
            {
                Locator.Current.SessionParent.HdmiWindowUpdated -= SessionParent_HdmiUpdated;
                Locator.Current.SessionParent.FullScreenUpdated -= Data_OnFullScreenUpdate;
            }
        }

        public override void Dispose()
        {
            IsSharing = false;
            IsFullScreen = false;
        }
    }
}
