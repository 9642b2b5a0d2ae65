/*
 * Abstract base for HDMI share rows that turns a sharing flag and a full-screen flag into a
 * three-state HdmiButtonState and an ON/OFF Title. Setting IsSharing recomputes HdmiState, and
 * HdmiState in turn sets Title, so IsFullScreen has to be set first for the hot state to appear.
 * Start and Stop send SetHdmi requests, mark the row busy, wait a second and refresh the stream
 * count. Neither of them changes IsSharing, so their result is whatever value it holds after the
 * wait. StartStopCommand picks Start or Stop from the current IsSharing.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Lanterex;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.ViewModels
{
    public abstract class LocalHdmiViewModel : ShareableViewModel, IHdmiWindowViewModel
    {
        private bool isHdmiFullScreen;
        private bool isHdmiShared;

        public LocalHdmiViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel p) : base(d, p)
        {
        }

        public virtual HdmiButtonState HdmiState
        {
            get { return _hdmiState; }
            set
            {
                _hdmiState = value;
                RaisePropertyChanged(() => HdmiState);
                // Both on states show "ON"; Off and any other value show "OFF".
                switch (value)
                {
                    case HdmiButtonState.Off:
                        Title = "OFF";
                        break;
                    case HdmiButtonState.OnAndHot:
                    case HdmiButtonState.OnAndCool:
                        Title = "ON";
                        break;
                    default:
                        Title = "OFF";
                        break;
                }
            }
        }

        public override bool IsSharing
        {
            get
            {
                return isHdmiShared;
            }
            protected set
            {
                isHdmiShared = value;
                RaisePropertyChanged(() => IsSharing);

                // For example, with IsFullScreen already true, setting IsSharing to true gives
                // OnAndHot and Title "ON"; setting it to false always gives Off.
                if (IsSharing == false)
                {
                    HdmiState = HdmiButtonState.Off;
                }
                else
                {
                    if (IsFullScreen == false)
                    {
                        HdmiState = HdmiButtonState.OnAndCool;
                        
                    }
                    else
                    {
                        HdmiState = HdmiButtonState.OnAndHot;
                    }
                }
            }
        }

        public override string RowHeaderIcon
        {
            get
            {
                return string.Empty;
            }
        }

        public override void Dispose()
        {
        }

        public override async Task<bool> Start()
        {
            if (await CanShareStream() == false)
            {
                // When sharing is not allowed this returns the current flag rather than false, and
                // IsBusy is left unchanged.
                return await Task.FromResult(IsSharing);
            }
            // IsBusy is raised here but never cleared in this class.
            IsBusy = true;
            await Socket.SendMessage(Data.Abstractions.Websocket.MessageCenter.Message.SetHdmi(true));

            await Task.Delay(1000);
            await Task.FromResult(IsSharing);
            // The count is refreshed after the one-second wait so it can pick up any state change
            // that arrived meanwhile.
            RefreshStreamCount();
            return IsSharing;
        }

        public override async Task Stop()
        {
            if (IsSharing == false)
            {
                return;
            }
            IsBusy = true;

            var message = Data.Abstractions.Websocket.MessageCenter.Message.SetHdmi(false);
            // The off request is logged at Info level and sent with Send, unlike Start, which uses
            // SendMessage.
            CrossUtility.Current.DebugLogger.Trace(Data.Abstractions.Enums.LogLevel.Info, message);

            await Socket.Send(message);

            await Task.Delay(1000);
            RefreshStreamCount();
            await Task.FromResult(IsSharing);
        }

        public override bool CanShowActiveIcon => true;

        public override bool CanShowCircleIcon => false;

        public bool IsFullScreen
        {
            get { return isHdmiFullScreen; }
            protected set
            {
                isHdmiFullScreen = value;
                RaisePropertyChanged(() => IsFullScreen);
            }
        }

        private ICommand _startStopCommand;
        private HdmiButtonState _hdmiState;

        public ICommand StartStopCommand
        {
            get
            {
                // The command is created on first access and reused afterwards; the branch is
                // chosen from IsSharing at the moment it runs.
                return _startStopCommand ?? (_startStopCommand = new RelayCommand(async () =>
                {
                    if (IsSharing)
                    {
                        await Stop();
                    }
                    else
                    {
                        await Start();
                    }
                }));
            }
        }
    }
}
