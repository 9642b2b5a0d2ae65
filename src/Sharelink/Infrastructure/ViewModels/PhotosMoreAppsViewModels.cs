/*
 * Models the share options for mirroring application windows, the camera and image or video files.
 * ApplicationsViewModel keeps a list of ApplicationViewModel children, one per window handle, and
 * each child builds its own WebRTC wrapper on the device socket. Children report back through
 * ShareableParent, calling CheckCount and OnSharingStatusChanged, and the group derives its
 * IsSharing from them on every read. The camera and file buttons open no stream: after
 * CanShareStream passes they only set their own IsSharing flag, and Stop clears it and resets
 * Count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Lanterex;

using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;
using Sharelink.Toolkit.Wrapper.WebRTC;

namespace Sharelink.Infrastructure.ViewModels
{
    /// <summary>
    /// Groups every mirrored application window; each added window becomes its own
    /// ApplicationViewModel and stream.
    /// </summary>
    public class ApplicationsViewModel : ShareableViewModel, IApplicationsViewModel
    {
        bool isShared;
        IList<IApplicationViewModel> _applicationsList;
        ICommand _startCommand;
        ICommand _muteCommand;

        public IList<IApplicationViewModel> ApplicationsList
        {
            // Created on first read, so callers never get null even before any window is added.
            get { return _applicationsList ?? (_applicationsList = new List<IApplicationViewModel>()); }
        }

        /// <summary>
        /// The tab passed here also reaches each child, since a child calls base with the group's
        /// Parent.
        /// </summary>
        public ApplicationsViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel parent) :
        base(d, parent)
        {
            Title = "MIRROR APPLICATION";
            SubTitle = string.Empty;
        }

        public override ShareActionType ShareableType => ShareActionType.ApplicationWindow;

        /// <summary>
        /// Returns the new child's start result; a zero handle returns false without creating a
        /// child or touching the list.
        /// </summary>
        async Task<bool> AddApplication(IntPtr windowHandle)
        {
            if (windowHandle != IntPtr.Zero)
            {
                var ap = new ApplicationViewModel(DiscoveredDevice, this, windowHandle);
                ApplicationsList.Add(ap);
                // The window is listed before Start, so a failed start still leaves it in
                // ApplicationsList.
                return await ap.Start();
            }
            return await Task.FromResult(false);
        }

        public override ICommand StartCommand
        {
            get
            {
                // Built once and cached, so every read returns the same command instance to the
                // binding.
                return _startCommand ?? (_startCommand = new RelayCommand(async () =>
                {
                    // When CanShareStream returns false the command ends before the window picker
                    // is shown.
                    if (!await CanShareStream())
                        return;

                    // A zero handle means the user picked no window.
                    var windowHandle = CrossUtility.Current.SelectWindows();
                    if (windowHandle == IntPtr.Zero)
                        return;

                    // The start result is not used here; the window stays listed either way.
                    await AddApplication(windowHandle);

                }));
            }
        }

        public override void SetMuteAudio(bool state)
        {
            // The base call records the state on the group first, then each child passes it to its
            // own wrapper; null entries are skipped.
            base.SetMuteAudio(state);
            foreach (var app in ApplicationsList)
            {
                app?.SetMuteAudio(state);
            }
        }

        public override ICommand MuteCommand
        {
            get
            {
                return _muteCommand ?? (_muteCommand = new RelayCommand(() =>
                {
                    // Toggles from the group's own flag, so if IsAudioMuted is false every child
                    // is set to muted.
                    var state = !IsAudioMuted;
                    SetMuteAudio(state);
                }));
            }
        }
        internal void CheckCount()
        {
            // Count holds the sharing children; any above zero marks the group as sharing.
            Count = ApplicationsList.Where(a => a.IsSharing).Count();
            // Only counts of zero or more reach a branch; a negative Count would leave IsSharing
            // unchanged.
            if (Count > 0)
            {
                IsSharing = true;
            }
            else if (Count == 0)
            {
                IsSharing = false;
            }
        }
        public override bool IsSharing
        {
            get
            {
                // The getter recomputes from the children, so a value set through the setter is
                // only seen until the next read.
                isShared = ApplicationsList.Any(o => o.IsSharing);
                return isShared;
            }
            protected set
            {
                isShared = value;
                // Raising the change makes bindings read the getter again, which recomputes the
                // value from the children.
                RaisePropertyChanged(() => IsSharing);
            }
        }

        /// <summary>
        /// Children are disposed without calling Stop first; each child's Dispose is async void, so
        /// removal does not wait for its teardown.
        /// </summary>
        public override void Dispose()
        {
            // Iterates a copy because items are removed from the list in the loop.
            foreach (var ap in ApplicationsList.ToList())
            {
                ap.Dispose();
                ApplicationsList.Remove(ap);
            }
        }
        /// <summary>
        /// With an empty list the loop never runs and Start returns true; with three windows where
        /// the second fails, started becomes false and the third is skipped.
        /// </summary>
        public override async Task<bool> Start()
        {
            IsSharing = true;
            var started = true;
            foreach (var ap in ApplicationsList)
            {
                if (!ap.IsSharing)
                {
                    // Once one start fails, the && short-circuits and the remaining windows are
                    // not started.
                    started = started && await ap.Start();
                }
            }
            IsSharing = started;
            return started;
        }
        public override async Task Stop()
        {
            // Copy, since each app is removed while iterating.
            var list = ApplicationsList.ToList();
            foreach (var app in list)
            {
                if (app.IsSharing)
                    await app.Stop();
                app.Dispose();
                ApplicationsList.Remove(app);
            }

            // The list is empty by now, so the getter also yields false; the setter is what raises
            // the change notification.
            IsSharing = false;
        }
    }

    /// <summary>
    /// One mirrored window, sharing its handle through its own WebRTC wrapper on the device socket.
    /// </summary>
    public class ApplicationViewModel : ShareableViewModel, IApplicationViewModel
    {
        bool isScreenShared;
        ICommand _muteCommand;

        /// <summary>
        /// Null whenever no share is set up; Initialize creates it and UnInitialize and Stop clear
        /// it.
        /// </summary>
        protected IWebRtcWrapper Webrtc { get; set; }
        public IntPtr WindowHandle { get; set; }

        public override bool IsSharing
        {
            get
            {
                return isScreenShared;
            }
            protected set
            {
                isScreenShared = value;
                RaisePropertyChanged(() => IsSharing);
            }
        }

        /// <summary>
        /// A missing handle becomes IntPtr.Zero; the group's Parent goes to the base, so child and
        /// group belong to the same tab.
        /// </summary>
        public ApplicationViewModel(IDiscoveredDeviceViewModel d, ApplicationsViewModel sharableParent, IntPtr? windowHandle = null) :
        base(d, sharableParent.Parent)
        {
            ShareableParent = sharableParent;
            WindowHandle = windowHandle ?? IntPtr.Zero;

            Title = "MIRROR APPLICATION";
            SubTitle = string.Empty;
        }

        public override ShareActionType ShareableType => ShareActionType.Screen;

        /// <summary>
        /// async void: Dispose returns before UnInitialize finishes, and any exception cannot be
        /// awaited by the caller.
        /// </summary>
        public async override void Dispose()
        {
            await UnInitialize();
        }

        public override void SetMuteAudio(bool state)
        {
            base.SetMuteAudio(state);
            // Read into a local once, so when no wrapper exists only the base state changes.
            var webrtc = Webrtc;
            webrtc?.SetMuteAudio(state);
        }

        async Task<bool> Initialize()
        {
            // Clears any earlier wrapper first so two wrappers never share this window.
            await UnInitialize();

            // Socket comes from the base; without one a message box is shown and Start fails
            // without creating a wrapper.
            if (Socket == null)
            {
                CrossUtility.Current.ShowMessageBox("Unknown Error", "The Websocket has been closed abruptly!", "", "");
                return await Task.FromResult(false);
            }
            Webrtc = new WebRtcWrapper(Socket);

            // Subscribed only after the wrapper exists; UnInitialize removes this handler before
            // disposing, so one wrapper never has it attached twice.
            Webrtc.SharingStatusChanged += Webrtc_SharingStatusChanged;
            return true;
        }

        void Webrtc_SharingStatusChanged(object sender, Data.Abstractions.Enums.SharingStatus e)
        {
            // Only STREAMING sets sharing here; other statuses are passed on to the parent without
            // changing it.
            if (e == Data.Abstractions.Enums.SharingStatus.Started)
            {
                IsSharing = true;
                // Lets the group recount its sharing children right after this one is marked as
                // sharing.
                ShareableParent.CheckCount();
            }
            // Every status, Started or not, is passed on to the group.
            ShareableParent.OnSharingStatusChanged(sender, e);
        }

        async Task<bool> UnInitialize()
        {
            if (Webrtc != null)
            {
                Webrtc.SharingStatusChanged -= Webrtc_SharingStatusChanged;
                Webrtc.Dispose();
            }
            Webrtc = null;
            IsSharing = false;
            // The one-millisecond delay only yields; the method returns true on every path.
            await Task.Delay(1);
            return true;
        }

        public override async Task<bool> Start()
        {
            // Cleared first so the early return below reports false.
            IsSharing = false;

            if (!await CanShareStream())
                return await Task.FromResult(IsSharing);

            IsBusy = true;
            if (await Initialize())
            {
                // Shares this window's handle as an APPLICATION stream; a false result tears the
                // wrapper down again so no idle wrapper remains.
                var result = await Webrtc.StartShareScreen(Plugin.Abstractions.WebRTC.StreamType.APPLICATION, WindowHandle, 60000);
                IsSharing = result;
                if (!IsSharing)
                {
                    await UnInitialize();
                }
                // Incremented after any Initialize that succeeds, even when the share itself
                // failed.
                Count = Count + 1;
            }
            if (IsSharing)
            {
                // A SID of 0 means no stream id, so nothing is recorded.
                var id = Webrtc?.SID ?? 0;

                if (id != 0)
                {
                    // The parent list is kept free of duplicates; the own list is not checked.
                    if (!ShareableParent.ListOfSharedStreamIDs.Contains(id))
                    {
                        ShareableParent.ListOfSharedStreamIDs.Add(id);
                    }
                    ListOfSharedStreamIDs.Add(id);
                }
            }

            // Runs on every path past CanShareStream, after the stream id lists are updated.
            RefreshStreamCount();
            return IsSharing;
        }
        public override async Task Stop()
        {
            // Only an item that has a wrapper and is sharing sends the stop request; otherwise the
            // method goes straight to the recount and teardown.
            if (Webrtc != null && IsSharing)
            {
                await Webrtc?.StopShareScreen();
                Webrtc?.Dispose();
                Webrtc = null;
                IsSharing = false;
                IsAudioMuted = false;
                // Guarded so this decrement never takes Count below zero.
                if (Count > 0)
                {
                    Count--;
                }
            }

            RefreshStreamCount();
            // The parent recounts after this item is marked stopped, so the group state follows.
            ShareableParent.CheckCount();
            // After a stop Webrtc is already null, so this call only resets IsSharing and yields.
            await UnInitialize();
        }

        public override ICommand MuteCommand
        {
            get
            {
                return _muteCommand ?? (_muteCommand = new RelayCommand(() =>
                {
                    var state = !IsAudioMuted;
                    SetMuteAudio(state);
                }));
            }
        }

        /// <summary>
        /// Set once in the constructor; Start, Stop and status changes all report back through it.
        /// </summary>
        public ApplicationsViewModel ShareableParent { get; private set; }

        public override string RowHeaderIcon => "icn_home_mirror.png";
        public override bool CanShowActiveIcon => true;
        public override bool CanShowCircleIcon => false;
    }

    /// <summary>
    /// Camera option with no stream work of its own: Start and Stop only set IsSharing, gated by
    /// CanShareStream.
    /// </summary>
    public class CameraViewModel : ShareableViewModel, ICameraViewModel
    {
        private bool isSharing;
        public CameraViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel p) :
            base(d, p)
        {
            Title = "SHARE WITH\nCAMERA";
        }

        public override bool IsSharing
        {
            get
            {
                return isSharing;
            }
            protected set
            {
                isSharing = value;
                RaisePropertyChanged(() => IsSharing);
            }
        }
        public override void Dispose()
        {
        }

        public override ShareActionType ShareableType => ShareActionType.Camera;

        public async override Task<bool> Start()
        {
            IsSharing = false;

            if (!await CanShareStream())
                return await Task.FromResult(IsSharing);

            // Only yields once before the option is marked as sharing.
            await Task.Delay(1);

            IsSharing = true;
            return true;
        }
        public async override Task Stop()
        {
            IsSharing = false;
            // Stop also resets Count to zero, which Start never changes.
            Count = 0;
            // Awaits an already completed task, so Stop finishes without waiting.
            await Task.FromResult(IsSharing);
        }
        public override string RowHeaderIcon => "icn_home_camera.png";

        public override bool CanShowCircleIcon => true;
    }

    /// <summary>
    /// Base for the image or video buttons: Start only marks the option as sharing once
    /// CanShareStream passes, and subclasses change only type, title and icon.
    /// </summary>
    public class LocalOrCloudButtonFilesViewModel : ShareableViewModel, IFilesViewModel
    {
        bool _isSharing;

        public LocalOrCloudButtonFilesViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel p) :
        base(d, p)
        {
            Title = "SHARE IMAGE\nOR VIDEO";
        }

        /// <summary>
        /// Only the base handling runs; this option takes no action on device messages.
        /// </summary>
        public override void OnMessageReceived(IMessageEventArgs e)
        {
            base.OnMessageReceived(e);
            // Nothing to do here
        }

        public override void Dispose()
        {
        }
        public override bool IsSharing
        {
            get
            {
                return _isSharing;
            }
            protected set
            {
                _isSharing = value;
                RaisePropertyChanged(() => IsSharing);
            }
        }
        public override ShareActionType ShareableType => ShareActionType.LocalOrCloudFile;

        public async override Task<bool> Start()
        {
            IsSharing = false;

            // The early return reports false, since IsSharing was cleared just above.
            if (!await CanShareStream())
                return await Task.FromResult(IsSharing);

            await Task.Delay(1);
            IsSharing = true;
            return true;
        }
        public async override Task Stop()
        {
            IsSharing = false;
            Count = 0;
            // Yields once after clearing the flag and count; no request is sent.
            await Task.Delay(1);
        }
        public override string RowHeaderIcon => "icn_home_image_or_video.png";

        public override bool CanShowCircleIcon => true;
    }
    /// <summary>
    /// Same behaviour as the files button; only type, title and icon differ.
    /// </summary>
    public class CloudFilesButtonViewModel : LocalOrCloudButtonFilesViewModel
    {
        public CloudFilesButtonViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel p) :
        base(d, p)
        {
            Title = "iCloud Drive";
        }

        /// <summary>
        /// Only the share type differs from the base; Start, Stop and IsSharing are inherited
        /// unchanged.
        /// </summary>
        public override ShareActionType ShareableType
        {
            get { return ShareActionType.CloudFile; }
        }
        public override string RowHeaderIcon => "icn_home_iCloud.png";
    }
    /// <summary>
    /// Photos button; differs from the base only by its LocalFile type, title and icon.
    /// </summary>
    public class LocalFilesButtonViewModel : LocalOrCloudButtonFilesViewModel
    {
        public LocalFilesButtonViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel p) :
        base(d, p)
        {
            Title = "Photos";
        }

        public override ShareActionType ShareableType
        {
            get { return ShareActionType.LocalFile; }
        }
        public override string RowHeaderIcon => "icn_home_photos.png";
    }
}
