/*
 * Mirrors the device screen over WebRTC. Each Start tears down any existing wrapper, builds a
 * fresh WebRtcWrapper on the current Socket, forwards its SharingStatusChanged, and starts sharing
 * with a platform-dependent timeout. A failed start tears everything down again. On success the
 * wrapper's SID is added once to ListOfSharedStreamIDs. Stop and Dispose also tear the wrapper
 * down, and Start and Stop both refresh the stream count.
 */
using Lanterex;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Model;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Abstractions.WebRTC;
using Sharelink.Plugin.Utility;
using Sharelink.Toolkit.Wrapper.WebRTC;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sharelink.Infrastructure.ViewModels
{
    public class ScreenViewModel : ShareableViewModel, IScreenViewModel
    {
        private bool isScreenShared;

        protected IWebRtcWrapper Webrtc { get; set; }

        public override bool IsSharing
        {
            get { return isScreenShared; }
            protected set
            {
                isScreenShared = value;
                RaisePropertyChanged(() => IsSharing);
            }
        }

        public ScreenViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel p) : base(d, p)
        {
            Title = "MIRROR SCREEN";
        }

        public override ShareActionType ShareableType => ShareActionType.Screen;

        /// <summary>
        /// UnInitialize runs synchronously up to its one-millisecond delay, so the wrapper is
        /// already disposed and IsSharing already false when this async void method returns.
        /// </summary>
        public override async void Dispose()
        {
            await UnInitialize();
        }

        public override void SetMuteAudio(bool state)
        {
            base.SetMuteAudio(state);
            // When no share is active the wrapper is null, and only the base mute state changes.
            Webrtc?.SetMuteAudio(state);
        }

        private async Task<bool> Initialize()
        {
            // The previous wrapper is released first so its handler is removed and no two wrappers
            // forward status at once.
            await UnInitialize();
            if (Socket == null)
            {
                // With no socket, a message box is shown and Start returns false without creating
                // a wrapper.
                CrossUtility.Current.ShowMessageBox("Unknown Error", "The Websocket has been closed abruptly!");
                return await Task.FromResult(false);
            }
            Webrtc = new WebRtcWrapper(Socket);

            Webrtc.SharingStatusChanged += Webrtc_SharingStatusChanged;

            return true;
        }

        private void Webrtc_SharingStatusChanged(object sender, Data.Abstractions.Enums.SharingStatus e)
        {
            OnSharingStatusChanged(sender, e);
        }

        private async Task<bool> UnInitialize()
        {
            if (Webrtc != null)
            {
                Webrtc.SharingStatusChanged -= Webrtc_SharingStatusChanged;

                Webrtc.Dispose();
            }
            // Every call ends with no wrapper and IsSharing false, even if nothing was set up.
            Webrtc = null;
            IsSharing = false;

            await Task.Delay(1);
            return true;
        }

        public override async Task<bool> Start()
        {
            // The flag is reset first, so every early exit returns false.
            IsSharing = false;

            if (await CanShareStream() == false)
            {
                return await Task.FromResult(false);
            }

            if (await Initialize())
            {
                // iOS gets a 60 s share timeout, other platforms 7 s.
                if(CrossDeviceInfo.Current.Platform == Lanterex.Platform.Abstractions.Platform.iOS)
                {
                    // The await on a null-conditional call assumes Webrtc is set, which Initialize
                    // guarantees on its true path.
                    IsSharing = await Webrtc?.StartShareScreen(shareTimeout:60000);
                }
                else
                {
                    IsSharing = await Webrtc?.StartShareScreen(shareTimeout: 7000);
                }
                if (IsSharing == false)
                {
                    await UnInitialize();
                }
            }

            // Webrtc is null after a failed start, so only a successful share records its SID; the
            // Contains check keeps the SID from being recorded twice.
            if (IsSharing && Webrtc != null)
            {
                if (ListOfSharedStreamIDs.Contains(Webrtc.SID) == false)
                {
                    ListOfSharedStreamIDs.Add(Webrtc.SID);
                }
            }

            RefreshStreamCount();

            return IsSharing;
        }

        public override async Task Stop()
        {
            if (Webrtc != null)
            {
                await Webrtc?.StopShareScreen();
            }
            IsSharing = false;
            // The mute flag is cleared so that a later share starts from an unmuted flag.
            IsAudioMuted = false;
            await UnInitialize();

            RefreshStreamCount();
        }

        private ICommand _muteCommand;
        public override ICommand MuteCommand
        {
            get
            {
                return _muteCommand ?? (_muteCommand = new RelayCommand(() =>
                {
                    // Each run flips the mute state; SetMuteAudio updates the base state first,
                    // then the wrapper if one exists.
                    bool isMuted = !IsAudioMuted;
                    SetMuteAudio(isMuted);
                }));
            }
        }

        public override string RowHeaderIcon
        {
            get
            {
                return "icn_home_mirror.png";
            }
        }

        public override bool CanShowActiveIcon => true;
    }
}
