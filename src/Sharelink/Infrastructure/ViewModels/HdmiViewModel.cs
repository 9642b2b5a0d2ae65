/*
 * Tracks HDMI window sharing and HDMI full-screen on the device, driven entirely by three session
 * events: window state, full-screen state and input details. IsSharing is recomputed as window OR
 * full-screen whenever either report arrives. Start, Stop and the full-screen command only send
 * websocket requests and raise busy flags. Those flags clear when the matching report comes back:
 * the full-screen flag at once, the window flag 500 ms after its report. The constructor asks the
 * device for its current full-screen state so the first report can seed the flags.
 */
using Lanterex;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sharelink.Infrastructure.ViewModels
{
    public class HdmiViewModel : ShareableViewModel, IHdmiViewModel
    {
        private Data.Abstractions.Utility.IAdvancedTimer ProcessingTimer;
        /// <summary>
        /// Holds the last input status from the details report; Start refuses to share while it is
        /// no_signal.
        /// </summary>
        private HDMI_In_Status SignalStatus;

        public HdmiViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel p) : base(d, p)
        {
            Locator.Current.SessionParent.HdmiWindowUpdated += SessionParent_HdmiWindowUpdated;
            Locator.Current.SessionParent.FullScreenUpdated += SessionParent_FullScreenUpdated;
            Locator.Current.SessionParent.HdmiInDetailsUpdated += SessionParent_HdmiInDetailsUpdated;

            // Both the device and its socket are null-checked, so with no connection no query is
            // sent and the flags stay at their defaults until events arrive.
            Locator.Current.ConnectDeviceService.Device?.Socket?.Send(Data.Abstractions.Websocket.MessageCenter.Message.GetFullScreenHDMI());
        }

        private void SessionParent_HdmiInDetailsUpdated(object sender, IHdmiInDetails details)
        {
            IsHdmiButtonsVisible = details.Enable;
            HdmiName = details.Name;
            SignalStatus = details.Status;
            // The bool is passed through but ignored; listeners receive null event args and must
            // read IsHdmiButtonsVisible themselves.
            HdmiButtonsVisibleChanged(sender, details.Enable);
        }

        private void SessionParent_HdmiWindowUpdated(object sender, bool isHDMIWindowSharing)
        {
            IsHDMIWindowSharing = isHDMIWindowSharing;
            // For example, a window report of true while full-screen is false gives IsSharing
            // true; a window report of false with full-screen still true keeps it true.
            IsSharing = IsHDMIWindowSharing || IsHdmiFullscreenActive;

            // A new timer is created on every window report, and IsHDMIWindowBusy is cleared only
            // when it fires.
            ProcessingTimer = CrossUtility.Current.CreateTimerInstance();
            ProcessingTimer.Elapsed += (s, e) =>
            {
                IsHDMIWindowBusy = false;
            };
            ProcessingTimer.Start(500, false);
        }

        private void SessionParent_FullScreenUpdated(object sender, bool isfullscreen)
        {
            IsHdmiFullscreenActive = isfullscreen;
            IsSharing = IsHDMIWindowSharing || IsHdmiFullscreenActive;

            IsHDMIFullScreenBusy = false;
        }

        public override async Task<bool> Start()
        {
            // Start returns false when already sharing, when CanShareStream fails, or when there
            // is no signal (after raising the Active dialog).
            if (IsSharing == true)
            {
                return false;
            }

            if (await CanShareStream() == false)
            {
                return false;
            }

            if (SignalStatus == HDMI_In_Status.no_signal)
            {
                HdmiDialogRequired(this, HDMIDialogType.Active);
                return false;
            }

            IsHDMIWindowBusy = true;

            await Socket.SendMessage(Data.Abstractions.Websocket.MessageCenter.Message.SetHdmi(true));
            // True means only that the request was sent; IsSharing changes when the device's
            // window report arrives.
            return true;
        }

        public override async Task Stop()
        {
            if (IsSharing == false)
            {
                return;
            }

            // Only the modes that are currently on are marked busy, but both off requests are sent
            // regardless.
            if (IsHDMIWindowSharing == true)
            {
                IsHDMIWindowBusy = true;
            }

            if (IsHdmiFullscreenActive == true)
            {
                IsHDMIFullScreenBusy = true;
            }


            await Socket.SendMessage(Data.Abstractions.Websocket.MessageCenter.Message.SetHdmi(false));
            await Socket.SendMessage(Data.Abstractions.Websocket.MessageCenter.Message.SetFullScreenHdmi(false));

            await Task.FromResult(IsSharing);
        }

        private bool _isHDMIWindowBusy;
        public bool IsHDMIWindowBusy
        {
            get => _isHDMIWindowBusy;
            // Only the combined IsHDMIBusy is announced, not this property itself.
            private set
            {
                _isHDMIWindowBusy = value;
                RaisePropertyChanged(() => IsHDMIBusy);
            }
        }

        private bool _isHDMIFullScreenBusy;
        public bool IsHDMIFullScreenBusy
        {
            get => _isHDMIFullScreenBusy;
            private set
            {
                _isHDMIFullScreenBusy = value;
                RaisePropertyChanged(() => IsHDMIBusy);
            }
        }

        public bool IsHDMIBusy
        {
            get => IsHDMIFullScreenBusy || IsHDMIWindowBusy;
        }

        private bool _isHdmiButtonsVisible;
        public bool IsHdmiButtonsVisible
        {
            get => _isHdmiButtonsVisible;
            set
            {
                _isHdmiButtonsVisible = value;
                RaisePropertyChanged(() => IsHdmiButtonsVisible);
            }
        }

        private string _hdmiName;
        public string HdmiName
        {
            get => _hdmiName;
            set
            {
                // A null, empty or whitespace name is shown as "HDMI".
                if (string.IsNullOrWhiteSpace(value))
                {
                    _hdmiName = "HDMI";
                }
                else
                {
                    _hdmiName = value;
                }

                RaisePropertyChanged(() => HdmiName);
            }
        }

        /// <summary>
        /// The last window state reported by the device; it is never set from a request.
        /// </summary>
        private bool IsHDMIWindowSharing;

        private bool _isSharing;
        public override bool IsSharing
        {
            get => _isSharing;
            // Raises IsSharing itself and the derived on/off and full-screen-enabled properties.
            protected set
            {
                _isSharing = value;

                RaisePropertyChanged(() => IsSharing);
                RaisePropertyChanged(() => IsHdmiOnActive);
                RaisePropertyChanged(() => IsHdmiOffActive);
                RaisePropertyChanged(() => IsHdmiFullscreenEnabled);
            }
        }

        public override ShareActionType ShareableType => ShareActionType.HdmiWindow;

        public bool IsHdmiOnActive
        {
            get => IsSharing;
        }

        public bool IsHdmiOffActive
        {
            get => !IsSharing;
        }

        private bool _isHdmiFullscreenActive;
        public bool IsHdmiFullscreenActive
        {
            get => _isHdmiFullscreenActive;
            // Also announces IsHdmiFullscreenEnabled, because that property reads this value.
            set
            {
                _isHdmiFullscreenActive = value;

                RaisePropertyChanged(() => IsHdmiFullscreenEnabled);
                RaisePropertyChanged(() => IsHdmiFullscreenActive);
            }
        }

        public bool IsHdmiFullscreenEnabled
        {
            // The full-screen button is enabled whenever anything is being shared or full-screen
            // is on.
            get => IsSharing || IsHdmiFullscreenActive;
        }

        private ICommand _hdmiOnCommand;
        public ICommand HdmiOnCommand
        {
            get
            {
                return _hdmiOnCommand ?? (_hdmiOnCommand = new RelayCommand(async () =>
                {
                    await Start();
                }));
            }
        }

        private ICommand _hdmiOffCommand;
        public ICommand HdmiOffCommand
        {
            get
            {
                return _hdmiOffCommand ?? (_hdmiOffCommand = new RelayCommand(async () =>
                {
                    await Stop();
                }));
            }
        }

        private ICommand _hdmiFullscreenCommand;
        public ICommand HdmiFullscreenCommand
        {
            get
            {
                return _hdmiFullscreenCommand ?? (_hdmiFullscreenCommand = new RelayCommand(async () =>
               {
                   // The request asks for the opposite of the last reported full-screen state;
                   // busy stays set until FullScreenUpdated arrives.
                   IsHDMIFullScreenBusy = true;
                   await Socket.SendMessage(Data.Abstractions.Websocket.MessageCenter.Message.SetFullScreenHdmi(!IsHdmiFullscreenActive));
               }));
            }
        }

        public override void Dispose()
        {
            // This must run to stop the session parent from keeping this instance alive through
            // its three handlers.
            Locator.Current.SessionParent.HdmiWindowUpdated -= SessionParent_HdmiWindowUpdated;
            Locator.Current.SessionParent.FullScreenUpdated -= SessionParent_FullScreenUpdated;
            Locator.Current.SessionParent.HdmiInDetailsUpdated -= SessionParent_HdmiInDetailsUpdated;
        }

        private event EventHandler<HDMIDialogType> _showHdmiDialog;
        public event EventHandler<HDMIDialogType> ShowHdmiDialog
        {
            add { _showHdmiDialog += value; }
            remove { _showHdmiDialog -= value; }
        }

        /// <summary>
        /// Raised from Start when the input reports no signal.
        /// </summary>
        private void HdmiDialogRequired(object sender, HDMIDialogType hDMIDialogType)
        {
            _showHdmiDialog?.Invoke(this, hDMIDialogType);
        }

        private event EventHandler _isHdmiButtonsVisibleChanged;
        event EventHandler IHdmiViewModel.IsHdmiButtonsVisibleChanged
        {
            add
            {
                _isHdmiButtonsVisibleChanged += value;
            }
            remove
            {
                _isHdmiButtonsVisibleChanged -= value;
            }
        }

        private void HdmiButtonsVisibleChanged(object sender, bool isHdmiVisible)
        {
            _isHdmiButtonsVisibleChanged?.Invoke(this, null);
        }
    }
}
