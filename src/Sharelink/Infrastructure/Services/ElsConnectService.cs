/*
 * Connects the app to a presentation device over a websocket, optionally resolving the device
 * first from an access code through an HTTP lookup on the configured server. ConnectAsync picks
 * the device, probes each candidate address in queue order until one answers, sets the username
 * from the role, then builds a fresh socket wrapper and opens it. Socket callbacks then drive the
 * outcome: a successful open stores the socket and session state and raises Connected, while
 * credential prompts are forwarded through AuthenticationRequired and errors through Error. The
 * socket, active device and connect queue are shared state that init, uninit, Disconnect and
 * Dispose replace or clear.
 */
namespace Sharelink.Infrastructure.Services
{
    using Lanterex.Platform;
    using Lanterex.Platform.Abstractions;
    using Lanterex.Platform.Net;
    using Lanterex.Platform.Utility;
    using Sharelink.App.Infrastructure;
    using Sharelink.Data.Abstractions;
    using Sharelink.Data.Abstractions.Enums;
    using Sharelink.Data.Abstractions.Model;
    using Sharelink.Data.Abstractions.Services;
    using Sharelink.Data.Abstractions.Websocket;
    using Sharelink.Data.Abstractions.ViewModels;
    using Sharelink.Plugin.Utility;
    using Sharelink.Infrastructure.ViewModels;
    using Sharelink.Infrastructure.Model;
    using Sharelink.Toolkit.Wrapper.WebSocket;
    using Sharelink.Toolkit.Wrapper;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using ICredentialEventArg = Sharelink.Data.Abstractions.Websocket.ICredentialEventArg;

    public class ElsConnectService : IElsConnectService, IDisposable
    {
        /// <summary>
        /// Milliseconds; passed both to the firmware HTTP probe and to the socket open call through
        /// defaultConnectTimeout.
        /// </summary>
        private const int CONNECT_TIMEOUT = 7500;

        private event EventHandler<IErrorEventArgs> errorEvent;

        private event EventHandler<IDiscoveredDeviceViewModel> connectedEvent;

        private event AuthenticationRequiredExtendedEventHandler authenticationRequired;

        private ILog logger;

        private int defaultConnectTimeout = CONNECT_TIMEOUT;
        private IFirmwareSettingsHttpClient fwHttpClient;
        private IWebSocketWrapper socket;
        private IDiscoveredDeviceViewModel activeDevice;
        private bool isConnected;
        private Queue<QueuedConnectAttempt> connectQueue;
        /// <summary>
        /// Limit read by HasExceededConnectAttempts; internal and not readonly, so other code in
        /// the assembly can change it.
        /// </summary>
        internal int MAX_ALLOWED_CONNECT_ATTEMPTS = 3;

        private readonly AppResource appResource;

        public ElsConnectService()
        {
            this.appResource = Lanterex.Platform.Utility.CrossUtility.Current.AppResourceFunc.Invoke();
        }

        /// <summary>
        /// Server host used by the access-code lookups; falls back to a built-in default when the
        /// setting is null or empty.
        /// </summary>
        internal string ElsHostname
        {
            get
            {
                if (string.IsNullOrEmpty(Settings.Current.ElsHostname))
                {
                    return "media-server.example";
                }

                return Settings.Current.ElsHostname;
            }
        }

        /// <summary>
        /// Created lazily, so reading it never yields null even before any connect has run.
        /// </summary>
        internal Queue<QueuedConnectAttempt> ConnectQueue
        {
            get
            {
                if (this.connectQueue == null)
                {
                    this.connectQueue = new Queue<QueuedConnectAttempt>();
                }

                return this.connectQueue;
            }

            private set
            {
                this.connectQueue = value;
            }
        }

        public string AuthenticationToken { get; private set; }

        /// <summary>
        /// Incremented once per ConnectAsync call that reaches socket.Open, and only reset by
        /// ResetConnectAttemptCount.
        /// </summary>
        public int ConnectAttemptCount { get; protected set; }

        /// <summary>
        /// Empty string rather than null while no socket exists, for example after uninit.
        /// </summary>
        public string UploadPath
        {
            get
            {
                if (this.socket == null)
                {
                    return string.Empty;
                }
                return this.socket.UploadPath;
            }
        }

        public string UnifiedThumbnailPath { get; private set; }

        /// <summary>
        /// Zero stands for "no socket" here.
        /// </summary>
        public int ConnectionId
        {
            get
            {
                if (this.socket == null) return 0;

                return this.socket.ConnectionID;
            }
        }

        public ConnectProperty ConnectIdentity { get; private set; }

        /// <summary>
        /// Reports false whenever there is no active device, whatever the stored flag says.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (this.activeDevice == null)
                {
                    return false;
                }

                return this.isConnected;
            }

            private set
            {
                this.isConnected = value;
            }
        }

        public event EventHandler<IErrorEventArgs> Error
        {
            add
            {
                this.errorEvent += value;
            }

            remove
            {
                this.errorEvent -= value;
            }
        }

        public event EventHandler<IDiscoveredDeviceViewModel> Connected
        {
            add
            {
                this.connectedEvent += value;
            }

            remove
            {
                this.connectedEvent -= value;
            }
        }

        public event AuthenticationRequiredExtendedEventHandler AuthenticationRequired
        {
            add
            {
                this.authenticationRequired += value;
            }

            remove
            {
                this.authenticationRequired -= value;
            }
        }

        /// <summary>
        /// True once the count reaches the limit: with a limit of 3, counts 0 to 2 give false and 3
        /// or more give true.
        /// </summary>
        public bool HasExceededConnectAttempts
        {
            get
            {
                return this.ConnectAttemptCount > (this.MAX_ALLOWED_CONNECT_ATTEMPTS - 1);
            }
        }

        /// <summary>
        /// Builds a new firmware client for each probe, so every queued attempt uses the current
        /// timeout; any exception it throws is caught by the loop in ConnectAsync.
        /// </summary>
        private async Task<bool> CanRefreshAsync(QueuedConnectAttempt attempt)
        {
            this.fwHttpClient = new FirmwareSettingsHttpClient(this.defaultConnectTimeout);

            return await Task.FromResult(await this.fwHttpClient.RefreshAsync(attempt.Device, attempt.HostOrIpAddress));
        }

        public void ResetConnectAttemptCount()
        {
            this.ConnectAttemptCount = 0;
        }

        /// <summary>
        /// Fetches the server name as UTF-8 text from the configured host; any failure, including a
        /// network or decoding error, yields null.
        /// </summary>
        private async Task<string> sendServerName()
        {
            string serverName = null;
            string uri = "/api/els/resource/els/server/name";

            IWebClient client = CrossNet.WebClient.Create(string.Empty, string.Empty, string.Empty, appResource, 10000);

            var url = new Uri("https://" + this.ElsHostname + uri);

            byte[] results = null;

            try
            {
                results = await client.DownloadDataTaskAsync(url);
                var result = Encoding.UTF8.GetString(results);
                serverName = result;
            }
            catch (Exception)
            {
                // do nothing
            }

            return serverName;
        }

        /// <summary>
        /// Looks up devices whose code matches the PIN, appending it as the filter value in the
        /// query string. Returns the parsed ElsData, or null if the request or JSON parsing throws.
        /// </summary>
        private async Task<ElsData> sendPin(string pin)
        {
            ElsData data = null;
            string uri = "/api/els/resource/els/server/devices?filter_by=code&filter_by_value=" + pin;

            IWebClient client = CrossNet.WebClient.Create(string.Empty, string.Empty, string.Empty, appResource, 10000);

            var url = new Uri("https://" + this.ElsHostname + uri);

            byte[] results = null;

            try
            {
                results = await client.DownloadDataTaskAsync(url);
                var result = Encoding.UTF8.GetString(results);
                data = ElsData.FromJson(result);
            }
            catch (Exception)
            {
                // do nothing
            }

            return data;
        }

        /// <summary>
        /// Re-raises with this service as sender, so subscribers never see the socket wrapper
        /// directly.
        /// </summary>
        private void OnError(object sender, IErrorEventArgs e)
        {
            this.errorEvent?.Invoke(this, e);
        }

        private void OnAuthenticationRequired(object sender, ICredentialExtendedEventArg e)
        {
            this.authenticationRequired?.Invoke(this, e);
        }

        private void OnConnected(object sender, IDiscoveredDeviceViewModel e)
        {
            this.connectedEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Replaces any leftover attempts with a fresh queue whose order sets the probe order:
        /// hostname first, then IP address A, then IP address B only for the ShareLink Pro 1000
        /// part number. For another model the queue holds two attempts.
        /// </summary>
        private void EnqueueDevice(IDiscoveredDeviceViewModel d)
        {
            this.ConnectQueue?.Clear();

            this.ConnectQueue = new Queue<QueuedConnectAttempt>();

            this.ConnectQueue.Enqueue(new QueuedConnectAttempt(QueueType.Hostname, d));
            this.ConnectQueue.Enqueue(new QueuedConnectAttempt(QueueType.IPAddressA, d));

            //  Conditionally add the secondary IP
            if (string.Compare(d.Model.PartNumber, Supported.PartNumbers.ShareLinkPro_1000) == 0)
            {
                this.ConnectQueue.Enqueue(new QueuedConnectAttempt(QueueType.IPAddressB, d));
            }
        }

        /// <summary>
        /// Builds the device view model for a server lookup result, preferring a remembered device
        /// whose MAC matches either of the result's MAC addresses. A null result gives a blank
        /// device whose credentials are left unset.
        /// </summary>
        private IDiscoveredDeviceViewModel CreateNewDiscoveredDeviceViewModel(
            ElsClient els,
            ICredentials c)
        {
            IDiscoveredDeviceViewModel deviceModel = null;

            if (els != null)
            {
                // History is searched only when the caller wants to be remembered or history
                // already has entries; a lookup that throws leaves deviceModel null so a new model
                // is created below.
                if (c.ShouldRemember || Locator.Current.Discovery.RememberMeHistoryNotEmpty)
                {
                    try
                    {
                        deviceModel = Locator.Current.Discovery.RememberMeHistory
                            .Where(x => x.Model.MacAddress == els.MacAddrA || x.Model.MacAddress == els.MacAddrB)
                            .FirstOrDefault();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (deviceModel != null)
                {
                    // The freshly entered access code always wins over the stored one.
                    deviceModel.Credentials.AccessCode = c.AccessCode;

                    // For a remembered device the stored role and password flow into the caller's
                    // credentials per their flags; otherwise the caller's credentials replace the
                    // stored ones entirely.
                    if (deviceModel.Credentials.ShouldRemember)
                    {
                        if (deviceModel.Credentials.RememberRole)
                        {
                            c.Role = deviceModel.Credentials.Role;
                        }

                        if (deviceModel.Credentials.RememberPassword)
                        {
                            c.Password = deviceModel.Credentials.Password;
                        }
                    }
                    else
                    {
                        deviceModel.Credentials = c;
                    }
                }
            }

            if (els != null)
            {
                var discovery = new DiscoveredDevice();

                discovery.IPAddress = els.IpAddrA;
                discovery.IPAddressA = els.IpAddrA;
                discovery.IPAddressB = els.IpAddrB;
                discovery.HostName = els.Hostname;

                if (deviceModel == null)
                {
                    deviceModel = new DiscoveredDeviceViewModel(discovery);
                    deviceModel.Credentials = c;
                }
                else if (!Locator.Current.Discovery.RememberMeHistoryNotEmpty)
                {
                    deviceModel.Model = discovery;
                }
            }
            else
            {
                deviceModel = new DiscoveredDeviceViewModel(new DiscoveredDevice());
            }

            return deviceModel;
        }

        /// <summary>
        /// Always tears down the previous socket first, so at most one wrapper is subscribed to
        /// these handlers at a time.
        /// </summary>
        private void init()
        {
            this.uninit();

            this.socket = new WebSocketWrapper(true);

            this.socket.Resource = this.appResource;
            this.socket.AccessCodeRequired += this.Socket_AccessCodeRequired;
            this.socket.ModeratorApprovalRequired += this.Socket_ModeratorApprovalRequired;
            this.socket.ModeratorApproved += this.Socket_ModeratorApproved;
            this.socket.Opened += this.Socket_Opened;
            this.socket.PasswordRequired += this.Socket_PasswordRequired;
            this.socket.Closed += this.Socket_Closed;
            this.socket.Error += this.Socket_Error;
        }

        /// <summary>
        /// Unsubscribes before closing so events raised during Close do not reach this service;
        /// nulling the field makes UploadPath, ConnectionId and the socket check in ConnectAsync
        /// see "not connected".
        /// </summary>
        private void uninit()
        {
            if (this.socket != null)
            {
                this.socket.AccessCodeRequired -= this.Socket_AccessCodeRequired;
                this.socket.ModeratorApprovalRequired -= this.Socket_ModeratorApprovalRequired;
                this.socket.ModeratorApproved -= this.Socket_ModeratorApproved;
                this.socket.Opened -= this.Socket_Opened;
                this.socket.PasswordRequired -= this.Socket_PasswordRequired;
                this.socket.Closed -= this.Socket_Closed;
                this.socket.Error -= this.Socket_Error;
                this.socket.Close(false);
                this.socket = null;
            }
        }

        /// <summary>
        /// The socket is dropped before subscribers hear of the error, so a handler that reconnects
        /// starts from a clean state.
        /// </summary>
        private void Socket_Error(object sender, IErrorEventArgs e)
        {
            this.uninit();

            this.OnError(this, e);
        }

        private void Socket_Closed(object sender, EventArgs e)
        {
            return;
        }

        /// <summary>
        /// The prompt is raised before teardown; a handler is expected to call ConnectAsync again
        /// with a password, which builds a new socket.
        /// </summary>
        private void Socket_PasswordRequired(object sender, ICredentialEventArg e)
        {
            this.OnAuthenticationRequired(this, new CredentialExtendedEventArgs(this.activeDevice, e));

            this.uninit();
        }

        /// <summary>
        /// Runs on the wrapper's Opened event; any status other than Connected is ignored, leaving
        /// state unchanged.
        /// </summary>
        private async void Socket_Opened(object sender, EventArgs e)
        {
            var newSocket = sender as IWebSocketWrapper;

            if (newSocket.ConnectStatus != ConnectStatus.Connected)
            {
                return;
            }

            // Takes the wrapper from the sender rather than the field, then publishes it to the
            // device, connect service and session before raising Connected.
            this.socket = newSocket;

            //  Save connect time
            Settings.Current.LastConnected = DateTime.Now.ToString();  // 6/28/2016 12:35:20 PM;

            this.AuthenticationToken = this.socket?.AuthenticationToken;

            Settings.Current.IsConnectedToDevice = true;

            this.activeDevice.Socket = this.socket;

            this.activeDevice.MergeConnectData();

            Locator.Current.ConnectDeviceService.MergeConnectData();
            Locator.Current.SessionParent.Initialize(this.socket);

            Settings.Current.WorkflowConnection = true;

            //  store this device
            if (this.activeDevice.Credentials.ShouldRemember)
            {
                // Only devices whose credentials ask to be remembered are added to history.
                Locator.Current.Discovery.AddSingleDeviceToRememberMeHistoryCommand.Execute(this.activeDevice);
            }

            this.OnConnected(this, this.activeDevice);
        }

        /// <summary>
        /// Approval events only notify; unlike the password and access code prompts they keep the
        /// socket open while waiting.
        /// </summary>
        private void Socket_ModeratorApproved(object sender, ICredentialEventArg e)
        {
            this.OnAuthenticationRequired(this, new CredentialExtendedEventArgs(this.activeDevice, e));
        }

        private void Socket_ModeratorApprovalRequired(object sender, ICredentialEventArg e)
        {
            this.OnAuthenticationRequired(this, new CredentialExtendedEventArgs(this.activeDevice, e));
        }

        /// <summary>
        /// The socket is closed after raising the prompt, since a new access code needs a new
        /// connect.
        /// </summary>
        private void Socket_AccessCodeRequired(object sender, ICredentialEventArg e)
        {
            this.OnAuthenticationRequired(this, new CredentialExtendedEventArgs(this.activeDevice, e));

            this.uninit();
        }

        /// <summary>
        /// Returns true only when the socket open reports success; false covers an unknown access
        /// code, no reachable address, recording mode and a failed open. Throws
        /// ArgumentNullException when c is null.
        /// </summary>
        public async Task<bool> ConnectAsync(ICredentials c)
        {
            if (c == null)
            {
                throw new ArgumentNullException("c");
            }

            if (this.socket != null)
            {
                //  We need to disconnect a currently-connected device (if any)
                this.Disconnect();
            }

            var host = string.Empty;
            var canRefresh = false;

            Settings.Current.WorkflowConnection = true;

            ElsData data = null;
            ElsClient client = null;

            // With no hostname but an access code, the device is found through the server lookup;
            // with a hostname, the device from an earlier call is reused.
            if (string.IsNullOrEmpty(c.HostName) && !string.IsNullOrEmpty(c.AccessCode))
            {
                data = await this.sendPin(c.AccessCode);

                // A failed lookup and an empty device list are both reported as InvalidAccessCode,
                // and a blank device model becomes active.
                if (data == null)
                {
                    this.activeDevice = this.CreateNewDiscoveredDeviceViewModel(null, c);

                    this.OnAuthenticationRequired(this, new CredentialExtendedEventArgs(
                        this.activeDevice,
                        new CredentialEventArgs() { ConnectStatus = ConnectStatus.InvalidAccessCode }));

                    return await Task.FromResult(false);
                }

                client = data.Devices.FirstOrDefault();

                if (client == null)
                {
                    this.activeDevice = this.CreateNewDiscoveredDeviceViewModel(null, c);

                    this.OnAuthenticationRequired(this, new CredentialExtendedEventArgs(
                        this.activeDevice,
                        new CredentialEventArgs() { ConnectStatus = ConnectStatus.InvalidAccessCode }));

                    return await Task.FromResult(false);
                }

                this.activeDevice = this.CreateNewDiscoveredDeviceViewModel(client, c);
            }

            // Reached with a hostname but no device chosen before, so there is nothing to probe.
            if (this.activeDevice == null)
            {
                return await Task.FromResult(false);
            }

            this.EnqueueDevice(this.activeDevice);

            // Probes addresses in queue order and stops at the first that answers; a probe that
            // throws is skipped like one that returns false. Example: for a Pro 1000 whose
            // hostname fails and whose IP A answers, host becomes IP A and IP B is left in the
            // queue.
            while (this.ConnectQueue.Count > 0)
            {
                var attempt = this.ConnectQueue.Dequeue();

                try
                {
                    canRefresh = await this.CanRefreshAsync(attempt);
                }
                catch (Exception)
                {
                    continue;
                }

                attempt.DidConnect = canRefresh;

                if (canRefresh)
                {
                    host = attempt.HostOrIpAddress;
                    // The working address is written back into the caller's credentials, so a
                    // later call skips the access-code lookup.
                    c.HostName = host;
                    break;
                }
            }

            // Only true when every queued address failed, since the loop breaks as soon as one
            // succeeds.
            if (this.ConnectQueue.Count == 0 && !canRefresh)
            {
                return await Task.FromResult(false);
            }

            // A device that is recording rejects the connection; case is ignored when comparing
            // the mode name.
            if (string.Compare(this.activeDevice.PresentationMode, PresentationMode.Recording.ToString(), true) == 0)
            {
                this.OnError(this, new ErrorEventArgs(new InvalidOperationException(), ConnectStatus.UnknownError, null));

                return await Task.FromResult(false);
            }

            //  Username, e.g. moderator or participant is set by switch statement below
            switch (c.Role)
            {
                case Role.Participant:
                    {
                        c.Username = "participant";
                        this.activeDevice.Credentials.Role = Role.Participant;
                    }
                    break;

                case Role.Moderator:
                    {
                        // A moderator request on an unmoderated device falls back to participant,
                        // and the stored role is downgraded to match.
                        if (!this.activeDevice.IsModerated)
                        {
                            //  This is to mitigate 'Moderator Enabled' = False scenarios
                            c.Username = "participant";
                            this.activeDevice.Credentials.Role = Role.Participant;
                        }
                        else
                        {
                            c.Username = "moderator";
                            this.activeDevice.Credentials.Role = Role.Moderator;
                        }
                    }
                    break;

                case Role.None:
                    {
                        if (!this.activeDevice.IsModerated)
                        {
                            //  We've quit using this username, but keep a consistency with websocket/guest = 'participant'
                            c.Username = "participant";
                            this.activeDevice.Credentials.Role = Role.Participant;
                        }
                        else if (string.IsNullOrEmpty(c.Password))
                        {
                            c.Username = string.Empty;
                        }
                    }
                    break;

                default:
                    {
                        c.Username = "participant";
                        this.activeDevice.Credentials.Role = Role.Participant;
                    }
                    break;
            }

            // A new socket is built on every connect, after all early returns, so a rejected
            // attempt leaves no socket open.
            this.init();
            // An IPv4-looking host records that the device was reached by IP address, anything
            // else by hostname.
            this.ConnectIdentity = Sharelink.Plugin.Utility.CrossUtility.Current.Network.IP.LooksLikeAnIPv4Address(host) ? ConnectProperty.IPAddress : ConnectProperty.Hostname;
            this.activeDevice.ConnectProperty = this.ConnectIdentity;
            this.ConnectAttemptCount++;

            //  Send packets to device to open socket, pass credentials.
            this.IsConnected = await this.socket.Open(host, c.Username, c.Password, c.AccessCode, this.defaultConnectTimeout);

            return this.IsConnected;
        }

        /// <summary>
        /// Remembered devices keep hostname, password and role so they can reconnect later; the
        /// access code is not cleared either way.
        /// </summary>
        public void Disconnect()
        {
            // only devices that are not remembered have their credentials cleared
            if (this.activeDevice != null && this.activeDevice.Credentials != null && !this.activeDevice.Credentials.ShouldRemember)
            {
                this.activeDevice.Credentials.HostName = string.Empty;
                this.activeDevice.Credentials.Password = string.Empty;
                this.activeDevice.Credentials.Role = Role.None;
            }

            this.uninit();
            this.AuthenticationToken = string.Empty;
        }

        /// <summary>
        /// Tears down the socket, then disposes and releases the active device, so GetActiveDevice
        /// and IsConnected report no device afterwards.
        /// </summary>
        public void Dispose()
        {
            this.uninit();

            ((IDisposable)this.activeDevice)?.Dispose();

            this.activeDevice = null;
        }

        public IDiscoveredDeviceViewModel GetActiveDevice()
        {
            return this.activeDevice;
        }
    }
}
