/*
 * Backs the media options page for one connected device. The constructor builds four tabs around
 * the device and hooks the device socket's messages and the session parent's mode, stream-count
 * and web share events into this object, then asks the device for its stream counts. Incoming
 * socket messages update the shared content sharing manager for four message types and are then
 * passed on to every tab. Stream counts of zero stop local shares or clear local streams, and a
 * mode change re-reads the access mode and may warn a Participant. Disconnect, or a
 * closed-connection message, detaches the handlers through Dispose(true) and stops the mDNS
 * publisher on Mac.
 */
namespace Sharelink.Infrastructure.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Lanterex;
    using Lanterex.Platform;
    using Lanterex.Platform.Abstractions;
    using Lanterex.Platform.Messaging;

    using Sharelink.Data.Abstractions;
    using Sharelink.Data.Abstractions.Enums;
    using Sharelink.Data.Abstractions.Model;
    using Sharelink.Data.Abstractions.ViewModels;
    using Sharelink.Data.Abstractions.Websocket;
    using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
    using Message = Sharelink.Data.Abstractions.Websocket.MessageCenter.Message;
    using Sharelink.Infrastructure.Messages;
    using Sharelink.Infrastructure.Model;
    using Sharelink.Infrastructure.Services;
    using Sharelink.Plugin.Abstractions;
    using Sharelink.Plugin.Utility;

    public class MediaOptionPageViewModel : ViewModelBase, IMediaOptionPageViewModel
    {
        private const string ModeratedMode = "moderated";
        /// <summary>
        /// Created on first read of CurrentModerators and refilled in place by GetModeratorList.
        /// </summary>
        private List<string> _currentModerators;
        private IMediaOptionTab selectedItem;
        /// <summary>
        /// Taken from the device in the constructor and may be null. When it is null no message
        /// handler is attached, and Disconnect skips stopping shares and disconnecting the device.
        /// </summary>
        private readonly IWebSocketWrapper Socket;
        public IContentSharingManager ContentSharingManager { get; }

        /// <summary>
        /// Order matters here: Socket must be set before the manager is initialized and
        /// SubscribeSocket runs, and the tabs must exist before SubscribeSocket so that
        /// Socket_MessageReceived has tabs to forward to.
        /// </summary>
        public MediaOptionPageViewModel(IDiscoveredDeviceViewModel d)
        {
            this.Socket = d.Socket;
            if (this.Socket == null) // If sockets are closeby, this.Socket will be null
            {
                CrossUtility.Current.ShowMessageBox("Unknown Error", "The Websocket has been closed abruptly!", "", ""); // Ask users to reconnect
            }
            this._mayLakeDevice = d;
            Locator.Current.Discovery.Add("Last Connected Device", d);
            // The manager is a shared singleton, initialized with this device's socket, which may
            // be null.
            this.ContentSharingManager = global::Sharelink.Infrastructure.Model.ContentSharingManager.Instance;
            this.ContentSharingManager.Initialize(this.Socket);
            // ShareTab later finds the share tab among these four by MediaTabOptionId, and
            // Socket_MessageReceived casts every entry to MediaOptionTabViewModel.
            this.TabCollection = new ObservableCollection<IMediaOptionTab>();
            this.TabCollection.Add(new ShareContentTabViewModel(d, this));
            this.TabCollection.Add(new PresentationTabViewModel(d, this));
            this.TabCollection.Add(new ManageTabViewModel(this.MayLakeDevice, this));
            this.TabCollection.Add(new DeviceInfoTabViewModel(d, this));
            this.SubscribeSocket();
            this.IsConnected = this.MayLakeDevice.IsConnected;
            // The returned task is not awaited, so the constructor goes on while the count
            // requests are sent.
            this.RefreshStreamCount();
            this.UpdateSpecialUiElementsVisibility();
            this._moderateRuntimeVm = new ModerateRunTimeViewModel();
            this._sessionParent = Locator.Current.SessionParent;

            // Removing before adding leaves at most one subscription of this instance's handler on
            // each event, even if it was already attached.
            this._sessionParent.CurrentModeChanged -= this.SessionParent_CurrentModeChanged;
            this._sessionParent.CurrentModeChanged += this.SessionParent_CurrentModeChanged;
            this._sessionParent.GlobalStreamCountUpdated -= this.OnTotalGlobalSharedCountChanged;
            this._sessionParent.GlobalStreamCountUpdated += this.OnTotalGlobalSharedCountChanged;
            this._sessionParent.LocalStreamCountUpdated -= this.OnTotalLocalSharedCountChanged;
            this._sessionParent.LocalStreamCountUpdated += this.OnTotalLocalSharedCountChanged;
            this._sessionParent.WebShareConfigChangedEventHandler += this.SessionParent_WebShareConfigChangedEventHandler;
            // Called once directly so that IsWebShareVisible matches the current auth mode before
            // any change event arrives.
            this.SessionParent_WebShareConfigChangedEventHandler(this._sessionParent, EventArgs.Empty);

            // This must stay after SubscribeSocket, because the Dispose(false) call inside it
            // unregisters this same ConnectionClosedMessage registration.
            CrossMessaging.Current.Register<ConnectionClosedMessage>(
                this,
                m => this.OnConnectionStatus(m.ConnectStatus), false);
            // Any exception in the Mac manual-device setup is logged, and construction still
            // completes.
            try
            {
                // LTS-10156
                // If the user is connecting using manual IP/Hostname, then check if the target device has proxy enabled. If enabled, create web share url using hostname
                // Every device should use the primary (Eth0) interface for proxy
                if (CrossDeviceInfo.Current.Platform == Platform.Mac && d.IsManualDevice)
                {
                    // Each null-conditional chain gives null when any link along the device,
                    // Airplay data or interface is missing.
                    var airplayAvahiInterface_Eth0 = d?.Airplay?.AirplayAvahiInterfaces?.Eth0;
                    var airplayAvahiInterface_Eth1 = d?.Airplay?.AirplayAvahiInterfaces?.Eth1;

                    var airplayInterface_Eth0 = d?.Airplay?.AirplayInterfaces?.Eth0;
                    var airplayInterface_Eth1 = d?.Airplay?.AirplayInterfaces?.Eth1;

                    IAirplayAvahiInterface airplayAvahiInterface = null; //primaryAirplayAvahiInterface

                    bool enableProxy = false;    //primaryEnableProxy
                    bool airplayEnabled = false; // primaryAirplayEnabled

                    // Eth0 is checked first and Eth1 second, so if both match the device IP,
                    // Eth1's flags and interface overwrite Eth0's. Each check has its own try, so
                    // an exception while reading Eth0 is logged and does not prevent the Eth1
                    // check.
                    try
                    {
                        var service = airplayAvahiInterface_Eth0?.Services?.FirstOrDefault();

                        if (airplayAvahiInterface_Eth0?.Services.Count > 0 && service != null)
                        {
                            // Only the first service is inspected, and it matches when any of its
                            // Info entries has an IPAddress equal to the device model's IP
                            // address.
                            if (service.Info?.Where(a => a.IPAddress == d?.Model?.IPAddress).Any() == true)
                            {
                                enableProxy = airplayAvahiInterface_Eth0.EnableProxy;
                                airplayEnabled = airplayInterface_Eth0.Enabled;

                                airplayAvahiInterface = airplayAvahiInterface_Eth0;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        CrossUtility.Current.DebugLogger.Error(e);
                    }

                    try
                    {
                        var service = airplayAvahiInterface_Eth1?.Services?.FirstOrDefault();

                        if (airplayAvahiInterface_Eth1?.Services.Count > 0 && service != null)
                        {
                            if (service.Info?.Where(a => a.IPAddress == d?.Model?.IPAddress).Any() == true)
                            {
                                enableProxy = airplayAvahiInterface_Eth1.EnableProxy;
                                airplayEnabled = airplayInterface_Eth1.Enabled;
                                airplayAvahiInterface = airplayAvahiInterface_Eth1;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        CrossUtility.Current.DebugLogger.Error(e);
                    }

                    // Both flags come from the same matched interface. For example, a matched Eth0
                    // with EnableProxy true and Enabled false creates no publisher, so mdns stays
                    // null and Dispose skips stopping it.
                    if (airplayEnabled && enableProxy)
                    {
                        this.mdns = new MDNSServicePublisher(d?.Model?.IPAddress, d?.Model?.HostName, airplayAvahiInterface);
                    }
                }
            }
            catch (Exception exception)
            {
                CrossUtility.Current.DebugLogger.Error(exception);
            }
        }

        /// <summary>
        /// Visibility is updated at once. A background task then asks the device for its access
        /// mode and waits for the reply or one second, whichever comes first, before deciding
        /// whether to show the moderated-mode dialog.
        /// </summary>
        private void SessionParent_CurrentModeChanged(object sender, string currentMode)
        {
            this.UpdateSpecialUiElementsVisibility();

            // The task is started and not awaited, so the event handler returns right away.
            Task.Run(async () =>
            {
                var cts = new CancellationTokenSource();

                void LabelPropertyChanged(object s, System.ComponentModel.PropertyChangedEventArgs e)
                {
                    // nameof yields only the last member name, "AccessMode", which matches the
                    // PropertyName the model raises.
                    if (e.PropertyName == nameof(MayLakeDevice.Model.AccessMode))
                    {
                        cts.Cancel();
                    }
                }

                // It can take a moment for the access_mode message to echo back 
                // with the results.
                this.MayLakeDevice.Model.PropertyChanged += LabelPropertyChanged;

                // The request is sent after the handler is attached, so a fast reply still cancels
                // the wait.
                await this.SendMessage(Message.Send_GET_Request(Message.ReplyTo.Path_AccessMode));

                try
                {
                    // For example, a reply after 200 ms cancels the delay, and the resulting
                    // TaskCanceledException is swallowed. With no reply the delay simply ends
                    // after one second, and the dialog check uses whatever AccessMode the model
                    // then holds.
                    await Task.Delay(TimeSpan.FromSeconds(1), cts.Token);
                }
                catch (TaskCanceledException)
                {
                }
                finally
                {
                    // Make certain the event handler is unregistered.
                    this.MayLakeDevice.Model.PropertyChanged -= LabelPropertyChanged;
                    cts?.Dispose();
                    cts = null;
                    // Called from finally, so the check runs in both the timeout case and the
                    // early-reply case.
                    this.ShowStartingModeratedModeDialog();
                }
            });
        }

        private void SessionParent_WebShareConfigChangedEventHandler(object sender, EventArgs e)
        {
            bool isWebShareEnabled = true;          // Assume for Backward Compatibility
            // Only Private_minus_Requires_Login disables web share. A null session parent gives
            // null here, which does not equal that value, so web share stays enabled.
            if (_sessionParent?.WebShareAuthMode == WebShareAuthMode.Private_minus_Requires_Login)
            {
                isWebShareEnabled = false;
            }
            // The setter reports the change on IsWebShareVisible.
            IsWebShareEnabled = isWebShareEnabled;
        }

        private void ShowStartingModeratedModeDialog()
        {
            // Only a connected Participant is warned. Moderators and other roles never see the dialog.
            if (this.MayLakeDevice.IsConnected && this.MayLakeDevice.Credentials.Role == Role.Participant)
            {
                // Read after the wait in SessionParent_CurrentModeChanged, so it reflects any
                // access mode reply that has already arrived.
                if (this.MayLakeDevice.Model.AccessModeEnum == Data.Abstractions.Enums.AccessMode.Moderated)
                {
                    // Worked out on the background thread; only the message box is marshalled to
                    // the UI thread.
                    string moderatorName = Get1stModerator();

                    CrossUtility.Current.ExecuteOnUIThread(() =>
                    {
                        CrossUtility.Current.ShowMessageBox(
                            "This is now a Moderated Session.",
                            "A moderator may end your session and shared items.'" + moderatorName + "' is the moderator.",
                            "OK",
                            "");
                    });
                }
            }
        }

        /// <summary>
        /// Rebuilds the moderator names from the session parent's connected moderators. Each entry
        /// is cast with as to SessionConnection and its Profile is read directly, so entries are
        /// expected to be that concrete type. An empty or null user name is stored as "Unknown".
        /// </summary>
        private void GetModeratorList()
        {
            CurrentModerators.Clear();
            foreach (ISessionConnection conn in _sessionParent.GetConnectedModeratorList())
            {
                SessionConnection iConnection = conn as SessionConnection;
                CurrentModerators.Add(string.IsNullOrEmpty(iConnection.Profile.UserName) ? "Unknown" : iConnection.Profile.UserName);
            }
        }
        /// <summary>
        /// Gives "Unknown" both when no moderator is connected and when the first moderator has no
        /// user name.
        /// </summary>
        private string Get1stModerator()
        {
            GetModeratorList();
            if (CurrentModerators.Count > 0)
            {
                return CurrentModerators[0];
            }
            return "Unknown";
        }

        // Adjust visibility based on user type
        private void UpdateSpecialUiElementsVisibility()
        {
            // When the session is moderated and the role is neither Moderator nor Participant, the
            // previous visibility value is kept.
            if (this.MayLakeDevice.Model.IsModerated)
            {
                if (this.MayLakeDevice.Credentials.Role == Role.Moderator)
                {
                    IsSpecialUiElementsVisible = true;
                }
                else if (this.MayLakeDevice.Credentials.Role == Role.Participant)
                {
                    IsSpecialUiElementsVisible = false;
                }
            }
            else
            {
                // In a session that is not moderated, every role sees the special elements.
                IsSpecialUiElementsVisible = true;
            }
        }

        /// <summary>
        /// Stores the new local count. At zero, it stops every share option that still has a count
        /// or is sharing, except Full_Screen_Webshare and LocalClientAirplay items, using the same
        /// filter as StopSharing.
        /// </summary>
        private void OnTotalLocalSharedCountChanged(object sender, int local_count)
        {
            this.LocalShareCount = local_count;
            if (this.LocalShareCount == 0) // If there is no more shared items, close ALL clients (stop button)
            {
                foreach (IShareableViewModel share_item in this.ShareTab.ShareOptions.Where(o => o.ShareableType != ShareActionType.Full_Screen_Webshare))
                {
                    if ((share_item.Count > 0 || share_item.IsSharing))
                    {
                        if (share_item.ShareableType != ShareActionType.LocalClientAirplay)
                        {
                            share_item.Stop();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the global count reaches zero, the manager drops the local streams it is tracking.
        /// </summary>
        private void OnTotalGlobalSharedCountChanged(object sender, int count)
        {
            this.GlobalShareCount = count;
            if (this.GlobalShareCount == 0)
            {
                this.ContentSharingManager.ClearSharedLocalStreams();
            }
        }

        /// <summary>
        /// Never null. The same list instance is cleared and refilled by GetModeratorList.
        /// </summary>
        public List<string> CurrentModerators
        {
            get
            {
                if (this._currentModerators == null)
                {
                    this._currentModerators = new List<string>();
                }
                return this._currentModerators;
            }
        }
        public IMediaOptionTab SelectedTab
        {
            get
            {
                return this.selectedItem;
            }
            set
            {
                this.selectedItem = value;
                // The change is raised on every set, even when the value is unchanged.
                this.RaisePropertyChanged(() => this.SelectedTab);
            }
        }

        public int CurrentPosition
        {
            get
            {
                return this.currentPos;
            }

            set
            {
                this.currentPos = value;
                this.RaisePropertyChanged(() => this.CurrentPosition);
            }
        }

        private bool _isWebShareEnabled;
        /// <summary>
        /// Has no getter, so the change is reported on the derived IsWebShareVisible, which
        /// combines this flag with IsSpecialUiElementsVisible.
        /// </summary>
        private bool IsWebShareEnabled
        {
            set
            {
                this._isWebShareEnabled = value;
                this.RaisePropertyChanged(() => this.IsWebShareVisible);
            }
        }

        public bool IsWebShareVisible
        {
            get
            {
                // Both conditions must hold. For example, web share enabled while the special UI
                // elements are hidden for a Participant still gives false.
                return this._isWebShareEnabled && this.IsSpecialUiElementsVisible;
            }
        }

        public ObservableCollection<IMediaOptionTab> TabCollection { get; private set; }

        /// <summary>
        /// Copied from the device in the constructor and set to false at the end of Disconnect.
        /// OnConnectionStatus does not change it.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return this.isConnected;
            }
            private set
            {
                this.isConnected = value;
                this.RaisePropertyChanged(() => this.IsConnected);
            }
        }

        public string CircleIcon => "share_global_count.png";

        private IDiscoveredDeviceViewModel _mayLakeDevice;
        private int localShareCount = 0;
        private int globalShareCount = 0;
        private int pendingParticipantsCount = 0;
        private int currentPos = 0;
        private bool isConnected = false;
        private MDNSServicePublisher mdns;
        private bool _isSpecialUiElementsVisible;
        private IModerateRunTimeViewModel _moderateRuntimeVm;
        private IDataParent _sessionParent;

        public int LocalShareCount
        {
            get
            {
                return this.localShareCount;
            }
            set
            {
                this.localShareCount = value;
                this.RaisePropertyChanged(() => this.LocalShareCount);
            }
        }

        /// <summary>
        /// Each read queries the session parent's pending list and overwrites the backing field, so
        /// a value set through the setter lasts only until the next read. A null at any step gives
        /// 0.
        /// </summary>
        public int PendingParticipantsCount
        {
            get
            {
                pendingParticipantsCount = Locator.Current?.SessionParent?.GetPendingParticipantList()?.Count() ?? 0 ;
                return pendingParticipantsCount;
            }

            internal set
            {
                this.pendingParticipantsCount = value;
                this.RaisePropertyChanged(() => this.PendingParticipantsCount);
            }
        }

        public int GlobalShareCount
        {
            get
            {
                return this.globalShareCount;
            }

            set
            {
                this.globalShareCount = value;
                this.RaisePropertyChanged(() => this.GlobalShareCount);
            }
        }

        public IDiscoveredDeviceViewModel MayLakeDevice => this._mayLakeDevice;

        public bool IsSpecialUiElementsVisible
        {
            get { return this._isSpecialUiElementsVisible; }

            // Also raises IsWebShareVisible, because that property depends on this flag.
            set
            {
                this._isSpecialUiElementsVisible = value;
                this.RaisePropertyChanged(() => this.IsWebShareVisible);
                this.RaisePropertyChanged(() => this.IsSpecialUiElementsVisible);
            }
        }

        public IModerateRunTimeViewModel ModerateRuntimeVm => this._moderateRuntimeVm;
        /// <summary>
        /// Dispose(false) first removes any existing handlers, so repeated calls never attach
        /// twice. The false argument keeps the session parent subscriptions. It also unregisters
        /// ConnectionClosedMessage, which is why the constructor registers that message afterwards.
        /// </summary>
        private void SubscribeSocket()
        {
            this.Dispose(false);

            if (this.ContentSharingManager != null)
            {
                this.ContentSharingManager.IsAudioMutedChanged += this.ContentSharingManager_IsAudioMutedChanged;
            }
            if (this.Socket != null)
            {
                this.Socket.MessageReceived += this.Socket_MessageReceived;
            }
        }

        private void ContentSharingManager_IsAudioMutedChanged(object sender, EventArgs e)
        {
            this.CheckIsAllAudioMutedState();
        }

        /// <summary>
        /// Always unregisters the closed-connection message and the manager and socket handlers,
        /// and stops the mDNS publisher on Mac. When isDisconnecting is true it also detaches all
        /// four session parent events and clears _sessionParent.
        /// </summary>
        private void Dispose(bool isDisconnecting)
        {
            CrossMessaging.Current.Unregister<ConnectionClosedMessage>(this);

            if (this.ContentSharingManager != null)
            {
                this.ContentSharingManager.IsAudioMutedChanged -= this.ContentSharingManager_IsAudioMutedChanged;
            }

            if (this.Socket != null)
            {
                this.Socket.MessageReceived -= this.Socket_MessageReceived;
            }


            if (isDisconnecting)
            {
                if (this._sessionParent != null)
                {
                    this._sessionParent.CurrentModeChanged -= this.SessionParent_CurrentModeChanged;
                    this._sessionParent.GlobalStreamCountUpdated -= this.OnTotalGlobalSharedCountChanged;
                    this._sessionParent.LocalStreamCountUpdated -= this.OnTotalLocalSharedCountChanged;
                    this._sessionParent.WebShareConfigChangedEventHandler -= this.SessionParent_WebShareConfigChangedEventHandler;
                    this._sessionParent = null;
                }
            }

            // mdns is only created on Mac, so the platform check and the null check agree in
            // practice.
            if (CrossDeviceInfo.Current.Platform == Platform.Mac && this.mdns != null)
            {
                this.mdns?.MDNSServiceStop();
            }
        }

        /// <summary>
        /// Initiated, Received and LostConnection each lead to a full Dispose(true). Any other
        /// status is ignored.
        /// </summary>
        private void OnConnectionStatus(ConnectionClosedIdentity status)
        {
            switch (status)
            {
                case ConnectionClosedIdentity.Initiated:
                case ConnectionClosedIdentity.Received:
                case ConnectionClosedIdentity.LostConnection:
                    this.Dispose(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Four message types first update the content sharing manager. Every message, those four
        /// included, is then forwarded to each tab.
        /// </summary>
        private void Socket_MessageReceived(object sender, IMessageEventArgs e)
        {
            if (e.MessageType == MessageType.play_stream)
            {
                this.ContentSharingManager.AddSharedFileNameToStream(e.ParsedJson);
            }
            else if (e.MessageType == MessageType.DidRequestStreams)
            {
                this.ContentSharingManager.AddSharedFileStream(e.ParsedJson);
            }
            else if (e.MessageType == MessageType.join)
            {
                this.ContentSharingManager.AddSharedWebRtcStream(e.ParsedJson);
                this.CheckIsAllAudioMutedState();
            }
            else if (e.MessageType == MessageType.audio_port_mute_notification)
            {
                // The mute flag is read from the "id" key, and the port is the first entry of
                // Params, which is the default value when Params is empty.
                bool isMuted = e.GetValue<bool>("id");
                this.ContentSharingManager.SetAudioMute(e.Params.FirstOrDefault(), isMuted);
            }

            foreach (IMediaOptionTab tab in TabCollection)
            {
                // Throws if any tab does not derive from MediaOptionTabViewModel; all four tabs
                // built in the constructor must.
                MediaOptionTabViewModel t = (MediaOptionTabViewModel)tab;
                t.OnMessageReceived(e);
            }
        }

        private IShareContentTabViewModel shareTab;
        /// <summary>
        /// Cached after the first successful lookup. If no Share tab is found, the as cast yields
        /// null, nothing is cached, and the lookup repeats on the next access.
        /// </summary>
        protected IShareContentTabViewModel ShareTab
        {
            get
            {
                if (this.shareTab == null)
                {
                    this.shareTab = this.TabCollection.Where(i => i.MediaTabOptionId == MediaTabOptionType.Share).FirstOrDefault() as IShareContentTabViewModel;
                }
                return this.shareTab;
            }
        }

        private bool isAllMute;
        public bool IsAllAudioMuted
        {
            get
            {
                return this.isAllMute;
            }
            set
            {
                this.isAllMute = value;
                this.RaisePropertyChanged(() => this.IsAllAudioMuted);
            }
        }

        /// <summary>
        /// Pulls the aggregate mute state from the manager. It runs when the manager raises
        /// IsAudioMutedChanged and after a join message.
        /// </summary>
        public void CheckIsAllAudioMutedState()
        {
            this.IsAllAudioMuted = this.ContentSharingManager.IsAllAudioMuted();
        }

        /// <summary>
        /// The local count is requested only for a positive ConnectionID, and the global count
        /// always. For example, with ConnectionID 0 only the global request is sent.
        /// </summary>
        public async Task RefreshStreamCount()
        {
            if (this.ConnectionID > 0)
            {
                await this.SendMessage(Message.GetLocalStreamsCount(this.ConnectionID));
            }

            await this.SendMessage(Message.GetGlobalStreamsCount());
        }

        private ICommand _muteAllAudioCommand;
        public ICommand MuteAllAudioCommand
        {
            get
            {
                // Created once on first access and cached.
                return this._muteAllAudioCommand ?? (this._muteAllAudioCommand = new RelayCommand(() =>
                {
                    // Toggles against the current flag. For example, when IsAllAudioMuted is
                    // false, every option that is sharing is muted and the flag becomes true.
                    // Options that are not sharing are left alone, and the flag is set without
                    // asking the manager.
                    bool isMuteAll = !this.IsAllAudioMuted;
                    foreach (IShareableViewModel so in this.ShareTab.ShareOptions)
                    {
                        if (so.IsSharing)
                        {
                            so.SetMuteAudio(isMuteAll);
                        }
                    }
                    this.IsAllAudioMuted = isMuteAll;
                }));
            }
        }

        private ICommand _stopSharingCommand;
        public ICommand StopSharingCommand
        {
            get
            {
                // The command parameter is passed through to StopSharing as the content type.
                return this._stopSharingCommand ?? (this._stopSharingCommand = new RelayCommand<ShareContentType>(
                    async t => await this.StopSharing(t)));
            }
        }

        /// <summary>
        /// Stops each active share item except Full_Screen_Webshare and LocalClientAirplay,
        /// awaiting them one at a time. Then All asks the device to delete all streams, and any
        /// other value only stops the local streams held by the manager.
        /// </summary>
        public async Task StopSharing(ShareContentType c)
        {
            IEnumerable<IShareableViewModel> shareItems = this.ShareTab.ShareOptions.Where(o => o.ShareableType != ShareActionType.Full_Screen_Webshare);
            // ToList takes a snapshot, so the loop does not enumerate ShareOptions while each Stop
            // runs.
            foreach (IShareableViewModel share_item in shareItems.ToList())
            {
                if (share_item.IsSharing || share_item.Count > 0)
                {
                    if (share_item.ShareableType != ShareActionType.LocalClientAirplay)// don't delete external Airplay shares. It has special behaviour in the airplay stop function 
                    {
                        await share_item.Stop();
                    }
                }
            }

            if (c == ShareContentType.All)
            {
                await this.MayLakeDevice.SendMessage(Message.DeleteAllStreams());
            }
            else
            {
                await this.ContentSharingManager.StopSharingLocalStreamsAsync();
            }
        }

        /// <summary>
        /// Gives 0 without a device, which RefreshStreamCount treats as no local-count request.
        /// </summary>
        public int ConnectionID
        {
            get
            {
                if (this.MayLakeDevice != null)
                {
                    return this.MayLakeDevice.ConnectionID;
                }
                return 0;
            }
        }

        private bool _isViewLoaded;
        public bool IsViewLoaded
        {
            get { return _isViewLoaded; }
            set
            {
                _isViewLoaded = value;
                RaisePropertyChanged(() => IsViewLoaded);
            }
        }

        /// <summary>
        /// Does nothing when there is no device.
        /// </summary>
        public async Task SendMessage(string json)
        {
            if (this.MayLakeDevice != null)
            {
                await this.MayLakeDevice.SendMessage(json);
            }
        }

        /// <summary>
        /// With a socket, it stops this client's shares and then disconnects the device, and any
        /// exception is logged. Whatever happens, finally disposes every tab, ignoring their
        /// exceptions, detaches all handlers through Dispose(true) and sets IsConnected to false.
        /// With a null socket it goes straight to that cleanup.
        /// </summary>
        public async Task Disconnect()
        {
            try
            {
                if (this.Socket != null)
                {
                    await this.StopSharing(ShareContentType.My);
                    await this.MayLakeDevice.Disconnect(false);
                }
            }
            catch (Exception e)
            {
                CrossUtility.Current.DebugLogger.Error(e);
            }
            finally
            {
                // Declaring the loop variable as MediaOptionTabViewModel casts each element
                // explicitly, so every tab must derive from that type.
                foreach (MediaOptionTabViewModel tab in this.TabCollection)
                {
                    try
                    {
                        tab.Dispose();
                    }
                    catch (Exception) { }
                }
                this.Dispose(true);
                this.IsConnected = false;
            }
        }

        public bool IsPopupBeingDisplayed { get; set; }

        public override void OnAppearing()
        {
            base.OnAppearing();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
