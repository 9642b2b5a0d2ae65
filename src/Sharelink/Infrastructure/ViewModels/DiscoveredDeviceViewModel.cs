/*
 * Wraps one discovered display device for the UI and keeps its connection state. Discovery updates
 * come from the model's Updated event or from cross-messaging, are filtered by MAC address, and go
 * through OnUdpModelUpdated, which refreshes reachability, icons and credentials and then
 * rebroadcasts the device. Connect builds a new WebSocket wrapper, subscribes to its events, picks
 * a username from the role and opens it against the IP address or host name. Socket events update
 * ConnectStatus and the model fields, then re-raise on this instance so callers see this view
 * model as sender. Relationship flags drive the favorite, default and discovery-method icons, and
 * the shared discovery view model from the locator stores the device lists and settings.
 */
using Lanterex;
using Lanterex.Platform.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sharelink.App.Infrastructure;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Extensions;
using static Sharelink.Data.Abstractions.Icons;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Model;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;
using Sharelink.Toolkit.Wrapper.WebSocket;
using Sharelink.Plugin;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sharelink.Infrastructure.ViewModels
{
    /// <summary>
    /// The debugger shows the model's ToString text, or a placeholder when no model is attached.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class DiscoveredDeviceViewModel : ViewModelBase, IDiscoveredDeviceViewModel
    {
        private Version firmwareVersion;
        /// <summary>
        /// Chooses whether Connect dials Model.IPAddress or Model.HostName.
        /// </summary>
        private ConnectProperty _connectProperty;
        private ICredentials _credentials;
        private bool isModerated;
        protected int _connectionCount;
        private bool _isConnected;
        /// <summary>
        /// Starts as the enum name text, because the property holds a string rather than the enum.
        /// </summary>
        private string presentationMode = Sharelink.Data.Abstractions.Enums.PresentationMode.UnknownMode.ToString();
        /// <summary>
        /// Bit flags (Manual, Favorite, Default, LastConnected, Reachable, NotReachable,
        /// TemporaryReachable) that the Relationship setter turns into icon strings.
        /// </summary>
        private DiscoveryRelationshipFlags _relationship;
        private IDiscoveredDevice _model;
        /// <summary>
        /// Private backing delegates for the explicit event accessors below. The On... methods
        /// invoke them with this instance as sender.
        /// </summary>
        private AuthenticationRequiredEventHandler _passwordRequiredEvent;
        private AuthenticationRequiredEventHandler _accessCodeRequired;
        private AuthenticationRequiredEventHandler _moderatorApprovalRequired;
        private AuthenticationRequiredEventHandler _moderatorApproved;
        private EventHandler<IErrorEventArgs> _errorEvent;
        private EventHandler _connectedEvent;
        string _lastConnected = string.Empty;
        string defaultIcon = Row.DefaultNoImage;
        string favIcon = Row.DefaultNoImage;
        string _discoMethodIcon = Row.DiscoveryMethodAuto;
        string deleteIcon = Row.RemoveFromList;
        string _profileGroupIcon = Row.CC_ReachableNoParticipants;
        string _connectionCountBadgeIcon = Row.DefaultNoImage;
        /// <summary>
        /// Starts true, but both constructors set it to false, so a new device stays not
        /// connectable until its first discovery update.
        /// </summary>
        bool _canConnect = true;

        /// <summary>
        /// Credentials start empty with Role.None. Model is still null here, so the MAC address
        /// passed is null and is filled in later from the model.
        /// </summary>
        public DiscoveredDeviceViewModel()
        {
            Credentials = GetNewCredentials(Model?.MacAddress, string.Empty, string.Empty, string.Empty, Role.None);
            // Setting false with no model adds NotReachable and clears Reachable and
            // TemporaryReachable, through the CanConnect setter.
            CanConnect = false;

            // Toggles favorite state. The icon is set at once for feedback, and the parent
            // discovery view model then updates the Favorites list.
            SetFavoriteCommand = new RelayCommand(() =>
            {
                if (Relationship.Has(DiscoveryRelationshipFlags.Favorite))
                {
                    FavoritesIcon = Row.DefaultNoImage;
                    Parent.ClearFavorite(this);
                    return;
                }

                FavoritesIcon = Row.FavoriteDevice;
                Parent.Add("Favorites", this);
            });

            // Toggles the default device: Remove when the Default flag is already set, otherwise
            // Add. Settings are saved after the change.
            SetDefaultCommand = new RelayCommand(() =>
            {
                Parent.SetAsDefault(this,
                    Relationship.Has(DiscoveryRelationshipFlags.Default) ? 
                    DiscoveryRelationshipAction.Remove : DiscoveryRelationshipAction.Add);

                Parent.SaveSettings();
            });

            DeleteCommand = new RelayCommand(() => { Delete(); });

            // Turns off remembering but keeps the stored role, password and access code, and
            // leaves the remember-me history entry alone. The cast assumes the credentials are a
            // NetworkCredentials.
            ClearRememberMeCommand = new RelayCommand(() =>
            {
                if (Credentials == null)
                    return;

                ((NetworkCredentials)Credentials).ShouldRemember = false;
                Parent.SaveSettings();
            });

            // Unlike ClearRememberMeCommand, this also removes the device from the remember-me
            // history, even when Credentials is null.
            ClearRememberMeAndRemoveFromRememberMeListCommand = new RelayCommand(() =>
            {
                if (Credentials != null)
                {
                    ((NetworkCredentials)Credentials).ShouldRemember = false;
                }

                Locator.Current.Discovery.RemoveSingleDeviceFromRememberMeHistoryCommand.Execute(this);
                Parent.SaveSettings();
            });

            // Forgets the remembered role. The history entry is dropped only when the device is
            // not otherwise remembered (ShouldRemember false).
            ClearRememberRoleCommand = new RelayCommand(() =>
            {
                if (Credentials == null)
                    return;

                ((NetworkCredentials)Credentials).Role = Role.None;
                ((NetworkCredentials)Credentials).RememberRole = false;

                if (((NetworkCredentials)Credentials).ShouldRemember == false)
                {
                    Locator.Current.Discovery.RemoveSingleDeviceFromRememberMeHistoryCommand.Execute(this);
                }

                Parent.SaveSettings();
            });

            // Same pattern as the role command: clears the stored password and its remember flag,
            // then drops the history entry only when ShouldRemember is false.
            ClearRememberPasswordCommand = new RelayCommand(() =>
            {
                if (Credentials == null)
                    return;

                ((NetworkCredentials)Credentials).Password = string.Empty;
                ((NetworkCredentials)Credentials).RememberPassword = false;

                if (((NetworkCredentials)Credentials).ShouldRemember == false)
                {
                    Locator.Current.Discovery.RemoveSingleDeviceFromRememberMeHistoryCommand.Execute(this);
                }

                Parent.SaveSettings();
            });

            // Same pattern for the access code: clears it and its remember flag, removing from
            // history only when ShouldRemember is false.
            ClearRememberAccessCodeCommand = new RelayCommand(() =>
            {
                if (Credentials == null)
                    return;

                ((NetworkCredentials)Credentials).AccessCode = string.Empty;
                ((NetworkCredentials)Credentials).RememberAccesscode = false;

                if (((NetworkCredentials)Credentials).ShouldRemember == false)
                {
                    Locator.Current.Discovery.RemoveSingleDeviceFromRememberMeHistoryCommand.Execute(this);
                }

                Parent.SaveSettings();
            });

            // Takes model updates broadcast through cross-messaging and keeps only those whose MAC
            // address matches this device's model. Delete unregisters this handler.
            CrossMessaging.Current.Register<DiscoveredDeviceModelMessage>(this, (msg) =>
            {                
                if (Model.MacAddress == msg.Model.MacAddress)
                {
                    OnUdpModelUpdated(Locator.Current.Discovery, msg.Model);
                }
            });          
        }
       
        /// <summary>
        /// Chains to the parameterless constructor, so the commands and messaging registration
        /// exist before the model is attached.
        /// </summary>
        public DiscoveredDeviceViewModel(IDiscoveredDevice model) : this()
        {
            if(model == null)
            {
                throw new ArgumentNullException("'IDiscoveredDevice' or 'IDiscoveryViewModel' is null");
            }            

            // Assigning the model also hooks its Updated event. The MAC is then copied into the
            // credentials created by the other constructor.
            ForceSubscriptionModelOnModelUpdated(model);
            if(Credentials != null)
            {
                Credentials.MacAddress = model.MacAddress;
            }
        }

        /// <summary>
        /// Takes an optional new model. The remove-then-add pair keeps exactly one
        /// OnUdpModelUpdated subscription on the current model, so calling this repeatedly (the
        /// Model setter calls it on every assignment) never doubles updates.
        /// </summary>
        public void ForceSubscriptionModelOnModelUpdated(IDiscoveredDevice model = null)
        {
            if(model != null)
            {
                Model = model;
            }

            if(this.Model == null)
            {                
                return;
            }

            this.Model.Updated -= OnUdpModelUpdated;
            this.Model.Updated += OnUdpModelUpdated;
        }

        /// <summary>
        /// Copies the connection id and thumbnail path that the socket received into this view
        /// model. It does nothing while no socket exists.
        /// </summary>
        public void MergeConnectData()
        {
            if (Socket != null)
            {
                ConnectionID = Socket.ConnectionID;
                UnifiedThumbnailPath = Socket.UnifiedThumbnailPath;            
            }
        }

       
        /// <summary>
        /// Explicit accessors forward subscriptions to the private delegate, so the raise helpers
        /// can invoke it with this instance as sender.
        /// </summary>
        public event AuthenticationRequiredEventHandler ModeratorApproved
        {
            add
            {
                _moderatorApproved += value;
            }
            remove
            {
                _moderatorApproved -= value;
            }
        }

        public event AuthenticationRequiredEventHandler ModeratorApprovalRequired
        {
            add
            {
                _moderatorApprovalRequired += value;
            }
            remove
            {
                _moderatorApprovalRequired -= value;
            }
        }

        public event AuthenticationRequiredEventHandler AccessCodeRequired
        {
            add
            {
                _accessCodeRequired += value;
            }
            remove
            {
                _accessCodeRequired -= value;
            }
        }

        public event AuthenticationRequiredEventHandler PasswordRequired
        {
            add
            {
                _passwordRequiredEvent += value;
            }
            remove
            {
                _passwordRequiredEvent -= value;
            }
        }

        public event EventHandler<IErrorEventArgs> Error
        {
            add
            {
                _errorEvent += value;
            }
            remove
            {
                _errorEvent -= value;
            }
        }

        public event EventHandler Connected
        {
            add
            {
                _connectedEvent += value;
            }
            remove
            {
                _connectedEvent -= value;
            }
        }

        protected virtual void OnModeratorApproved(object sender, ICredentialEventArg e) 
            => _moderatorApproved?.Invoke(this, e);

        protected virtual void OnModeratorApprovalRequired(object sender, ICredentialEventArg e) 
            => _moderatorApprovalRequired?.Invoke(this, e);

        private void OnAccessCodeRequired(object sender, ICredentialEventArg e)
            => _accessCodeRequired?.Invoke(this, e);

        /// <summary>
        /// Marks the model as having an admin password before notifying subscribers, so handlers
        /// see the updated flag.
        /// </summary>
        private void OnPasswordRequired(object sender, ICredentialEventArg e)
        {
            if(this.Model != null)
            {
                this.Model.HasAdminPassword = "Y";
            }

            _passwordRequiredEvent?.Invoke(this, e);
        }

        private void OnError(object sender, IErrorEventArgs e)
            => _errorEvent?.Invoke(this, e);

        private void OnConnected(object sender, EventArgs e)
            => _connectedEvent?.Invoke(this, e);

        /// <summary>
        /// Handles a discovery update for this device. A fresh update means the device is
        /// reachable, so CanConnect is set to true, which clears NotReachable. The new model
        /// replaces the old one and is subscribed in turn.
        /// </summary>
        private void OnUdpModelUpdated(object sender, IDiscoveredDevice e)
        {
            CanConnect = true;
            Model = e;
            
            // NotReachable has just been cleared by the CanConnect setter, so in practice this
            // branch depends on the Reachable flag, which that setter adds when a password or
            // access code is required.
            if (Relationship.Has(DiscoveryRelationshipFlags.NotReachable) || Relationship.Has(DiscoveryRelationshipFlags.Reachable))
            {
                ConnectionCountBadgeIcon = Row.DefaultNoImage;
                ProfileGroupIcon = Row.CC_ReachablePasswordProtected;
            }
            else
            {             
                // int.TryParse writes 0 on failure, so the -1 seed never survives. For example "3"
                // gives the orange badge and user icon, while "0", empty or non-numeric text gives
                // the no-participants icon.
                int num = -1;
                int.TryParse(e.ConnectionCount, out num);
                if (num >= 1)
                {
                    ConnectionCountBadgeIcon = Row.CC_OrangeBadge;
                    ProfileGroupIcon = Row.CC_OrangeProfileUser;
                }
                else
                {
                    ProfileGroupIcon = Row.CC_ReachableNoParticipants;
                    ConnectionCountBadgeIcon = Row.DefaultNoImage;
                }
            }

            // Keeps the credentials keyed to the latest MAC address. Credentials is non-null here
            // because both constructors assign it.
            Credentials.MacAddress = Model.MacAddress;

            // Rebroadcasts the device together with this view model so other listeners can refresh
            // their copies.
            DiscoveredDeviceMessage msg = new DiscoveredDeviceMessage(this, e);
            CrossMessaging.Current.Send(msg);
        }   

        [JsonIgnore]
        public Version FirmwareVersion
        {
            get { return firmwareVersion; }
            set { SetProperty(ref firmwareVersion, value, () => FirmwareVersion); }
        }

        [JsonIgnore]
        public IAirplay Airplay { get; set; }

        [JsonIgnore]
        public string PresentationMode
        {
            get { return presentationMode; }
            set { SetProperty(ref presentationMode, value, () => PresentationMode); }
        }

        /// <summary>
        /// Included in JSON, unlike the runtime-only properties marked JsonIgnore. Socket_Opened
        /// sets it to the local time text of each successful open.
        /// </summary>
        public string LastConnected
        {
            get
            {
                return _lastConnected;
            }

            set
            {
                _lastConnected = value;
                RaisePropertyChanged(() => LastConnected);
            }
        }

        /// <summary>
        /// Serialized through a custom converter, so remembered credentials go out with the device.
        /// </summary>
        [JsonConverter(typeof(CredentialsJsonConverter))]
        public ICredentials Credentials
        {
            get { return this._credentials; }
            set
            {
                this._credentials = value;
                this.RaisePropertyChanged(() => this.Credentials);
            }
        }

        public ConnectProperty ConnectProperty
        {
            get
            {
                return _connectProperty;
            }
            set
            {
                _connectProperty = value;
                RaisePropertyChanged(() => ConnectProperty);
            }
        }

        /// <summary>
        /// These Is... properties read the Relationship flags directly and do not raise their own
        /// change notifications.
        /// </summary>
        [JsonIgnore]
        public bool IsManualDevice => Relationship.Has(DiscoveryRelationshipFlags.Manual);

        [JsonIgnore]
        public bool IsFavoriteDevice => Relationship.Has(DiscoveryRelationshipFlags.Favorite);

        [JsonIgnore]
        public bool IsLastConnected => Relationship.Has(DiscoveryRelationshipFlags.LastConnected);

        [JsonIgnore]
        public bool IsDefaultDevice => Relationship.Has(DiscoveryRelationshipFlags.Default);

        /// <summary>
        /// Not serialized, so reachability is always recomputed at runtime.
        /// </summary>
        [JsonIgnore]
        public bool CanConnect
        {
            get
            {
                return _canConnect;
            }

            // The flag-update logic below runs on every assignment, even when the value is
            // unchanged, so reassigning false re-evaluates the flags against the current
            // ConnectStatus.
            set
            {
                if (_canConnect != value)
                {
                    _canConnect = value;
                    RaisePropertyChanged(() => CanConnect);
                }

                if (value == true)
                {
                    Relationship = Relationship.Remove(DiscoveryRelationshipFlags.NotReachable);
                }
                else
                {
                    if (Model != null)
                    {
                        // An authentication prompt shows the device answered, so it is marked
                        // Reachable instead of NotReachable.
                        if (ConnectStatus == ConnectStatus.PasswordRequired || ConnectStatus == ConnectStatus.AccessCodeRequired)
                        {
                            Relationship = Relationship.Remove(DiscoveryRelationshipFlags.NotReachable);
                            Relationship = Relationship.Remove(DiscoveryRelationshipFlags.TemporaryReachable);
                            Relationship = Relationship.Add(DiscoveryRelationshipFlags.Reachable);
                        }
                        else if (ConnectStatus == ConnectStatus.ModeratorApprovalRequired || ConnectStatus == ConnectStatus.ModeratorApprovalInProgress)
                        {
                            Relationship = Relationship.Remove(DiscoveryRelationshipFlags.NotReachable);
                            Relationship = Relationship.Remove(DiscoveryRelationshipFlags.Reachable);
                            Relationship = Relationship.Add(DiscoveryRelationshipFlags.TemporaryReachable);
                        }
                        else
                        {
                            Relationship = Relationship.Add(DiscoveryRelationshipFlags.NotReachable);
                            Relationship = Relationship.Remove(DiscoveryRelationshipFlags.Reachable);
                            Relationship = Relationship.Remove(DiscoveryRelationshipFlags.TemporaryReachable);
                        }
                    }
                    else
                    {
                        Relationship = Relationship.Add(DiscoveryRelationshipFlags.NotReachable);
                        Relationship = Relationship.Remove(DiscoveryRelationshipFlags.Reachable);
                        Relationship = Relationship.Remove(DiscoveryRelationshipFlags.TemporaryReachable);
                    }
                }
            }
        }

        /// <summary>
        /// Each assignment raises a change notification and recomputes the discovery-method,
        /// favorite and default icons from the flags. Callers therefore replace the whole value
        /// rather than mutating it in place.
        /// </summary>
        public DiscoveryRelationshipFlags Relationship
        {
            get
            {
                return this._relationship;
            }

            set
            {
                this._relationship = value;
                RaisePropertyChanged(() => Relationship);

                if (value.Has(DiscoveryRelationshipFlags.Manual))
                {
                    DiscoveryMethodIcon = Row.DiscoveryMethodManual;
                }
                else
                {
                    DiscoveryMethodIcon = Row.DiscoveryMethodAuto;
                }

                if (value.Has(DiscoveryRelationshipFlags.Favorite))
                {
                    FavoritesIcon = Row.FavoriteDevice;                    
                }
                else
                {
                    FavoritesIcon = Row.DefaultNoImage;
                }

                if (value.Has(DiscoveryRelationshipFlags.Default))
                {                    
                    DefaultIcon = Row.DefaultDevice;
                }
                else
                {                   
                    DefaultIcon = Row.DefaultNoImage;
                }
            }
        }

      
        /// <summary>
        /// The setter is private, but the class sets it both through the Relationship setter and
        /// directly in SetFavoriteCommand. It raises a change notification only when the value
        /// changes.
        /// </summary>
        public string FavoritesIcon
        {
            get
            {
                return this.favIcon;
            }


            private set
            {
                if(this.favIcon!=value)
                {
                    this.favIcon = value;
                    RaisePropertyChanged(() => this.FavoritesIcon);
                }
            }
        }

        public string DefaultIcon
        {
            get
            {
                return this.defaultIcon;
            }


            private set
            {
                if (this.defaultIcon != value)
                {
                    this.defaultIcon = value;
                    RaisePropertyChanged(() => this.DefaultIcon);
                }
            }
        }
        
        public string DiscoveryMethodIcon
        {
            get
            {
                return _discoMethodIcon;
            }

            private set
            {
                if (_discoMethodIcon != value)
                {
                    _discoMethodIcon = value;
                    RaisePropertyChanged(() => DiscoveryMethodIcon);
                }
            }
        }

        public string DeleteIcon
        {
            get
            {
                return deleteIcon;
            }

            private set
            {
                if (deleteIcon != value)
                {
                    deleteIcon = value;
                    RaisePropertyChanged(() => DeleteIcon);
                }
            }
        }

        /// <summary>
        /// Assigning a model raises a change notification and resubscribes its Updated event. The
        /// previous model's subscription is not removed here.
        /// </summary>
        [JsonConverter(typeof(DiscoveredDeviceConverter))]
        public IDiscoveredDevice Model
        {
            get { return _model; }
            set
            {
                _model = value;
                this.RaisePropertyChanged(() => this.Model);
                ForceSubscriptionModelOnModelUpdated();
            }
        }

        /// <summary>
        /// Always resolves to the shared discovery view model from the locator. The setter ignores
        /// its value and only writes a warning trace.
        /// </summary>
        [JsonIgnore]
        public IDiscoveryViewModel Parent
        {
            get
            {
                return Locator.Current.Discovery;
            }
            set
            {
            
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Warning, string.Empty);
            }
        }

        [JsonIgnore]
        public ICommand SetFavoriteCommand { get; private set; }

        [JsonIgnore]
        public ICommand SetDefaultCommand { get; private set; }

        [JsonIgnore]
        public ICommand ClearRememberMeCommand { get; private set; }

        [JsonIgnore]
        public ICommand ClearRememberMeAndRemoveFromRememberMeListCommand { get; private set; }

        [JsonIgnore]
        public ICommand ClearRememberRoleCommand { get; private set; }

        [JsonIgnore]
        public ICommand ClearRememberPasswordCommand { get; private set; }

        [JsonIgnore]
        public ICommand ClearRememberAccessCodeCommand { get; private set; }

        [JsonIgnore]
        public ICommand DeleteCommand { get; private set; }

        [JsonIgnore]
        public string ProfileGroupIcon
        {
            get { return _profileGroupIcon; }
            set
            {
                if (_profileGroupIcon != value)
                {
                    _profileGroupIcon = value;
                    RaisePropertyChanged(() => ProfileGroupIcon);
                }
            }
        }

        [JsonIgnore]
        public string ConnectionCountBadgeIcon
        {
            get { return _connectionCountBadgeIcon; }
            set
            {
                if (_connectionCountBadgeIcon != value)
                {
                    _connectionCountBadgeIcon = value;
                    RaisePropertyChanged(() => ConnectionCountBadgeIcon);
                }
            }
        }

        /// <summary>
        /// Set from the "id" field of a register message, or copied from the socket by
        /// MergeConnectData.
        /// </summary>
        [JsonIgnore]
        public int ConnectionID { get; private set; }

        /// <summary>
        /// Written only by socket event handlers. CanConnect reads it when choosing reachability
        /// flags.
        /// </summary>
        [JsonIgnore]
        public ConnectStatus ConnectStatus { get; private set; }

        [JsonIgnore]
        public bool IsModerated
        {
            get { return isModerated; }
            set
            {
                SetProperty(ref isModerated, value, () => IsModerated);
            }
        }

        [JsonIgnore]
        public string UnifiedThumbnailPath { get; private set; }

        /// <summary>
        /// Replaced on every Connect and set to null by Disconnect.
        /// </summary>
        [JsonIgnore]
        public IWebSocketWrapper Socket { get; set; }
        [JsonIgnore]
        private IWebSocketWrapper SocketRefresh { get; set; }


        [JsonIgnore]
        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            // Also mirrors the value into the global settings, so only one device's connected
            // state is tracked there.
            private set
            {
                _isConnected = value;
                RaisePropertyChanged(() => this.IsConnected);
                Settings.Current.IsConnectedToDevice = value;
            }
        }


        /// <summary>
        /// Reuses the stored credentials. With none stored, it creates empty credentials first,
        /// because the overload writes into Credentials.
        /// </summary>
        public async Task<bool> Connect()
        {
            if(Credentials == null)
            {
                Credentials = new NetworkCredentials();

                return await Connect(null, null, null, Role.None);
            }

            return await Connect(Credentials.Username, Credentials.Password, Credentials.AccessCode, Credentials.Role);
        }

        /// <summary>
        /// Any existing socket is closed first, so each call works on a fresh wrapper with its own
        /// handlers. The returned value is the result of Socket.Open, which is also stored in
        /// IsConnected.
        /// </summary>
        public async Task<bool> Connect(string username = "", string password = "", string accessCode = "", Role role = Role.None, int connectTimeout = 7500)
        {
            if(Socket != null)
            {
                await Disconnect(true);
            }

            Socket = new WebSocketWrapper(true);
            Socket.Resource = Lanterex.Platform.Utility.CrossUtility.Current.AppResourceFunc();
            Socket.Closed += Socket_Closed;
            Socket.Opened += Socket_Opened;
            Socket.MessageReceived += Socket_MessageReceived;
            Socket.Error += Socket_Error;
            Socket.PasswordRequired += Socket_PasswordRequired;
            Socket.AccessCodeRequired += Socket_AccessCodeRequired;
            Socket.ModeratorApprovalRequired += Socket_ModeratorApprovalRequired;
            Socket.ModeratorApproved += Socket_ModeratorApproved;
            ((WebSocketWrapperBase)Socket).StatusChanged += Socket_StatusChanged;


            // Works out the username from the role. Participant and any unlisted role use
            // "participant" and Moderator uses "moderator". With Role.None, an unmoderated device
            // uses "participant", a moderated device with no password uses an empty name, and a
            // moderated device with a password keeps the username passed in.
            switch (role)
            {
                case Role.Participant:
                    username = "participant";
                    break;
                case Role.Moderator:
                    username = "moderator";
                    break;
                case Role.None:
                    // This reads the device model's moderation flag, not this view model's
                    // IsModerated property, and needs Model to be set.
                    if (!Model.IsModerated)
                    {
                        username = "participant";
                    }
                    else if (string.IsNullOrEmpty(password))
                    {
                        username = string.Empty;
                    }
                    break;
                default:
                    username = "participant";
                    break;
            }

            // The values actually used, including the derived username, are written back so a
            // later parameterless Connect repeats them.
            Credentials.Username = username;
            Credentials.Password = password;
            Credentials.AccessCode = accessCode;
            Credentials.Role = role;

            var accessToken = Credentials.AccessToken;

            // Follows ConnectProperty: IPAddress uses the model's IP, and any other value uses its
            // host name.
            var connectAddress = ConnectProperty == ConnectProperty.IPAddress ?
                Model.IPAddress : Model.HostName;

            IsConnected = await Socket.Open(connectAddress, username, password, accessCode, connectTimeout);

  

            return IsConnected;
        }

        private NetworkCredentials GetNewCredentials(string mac, string un, string pw, string ac, Role r)
        {
            return new NetworkCredentials(mac, un, pw, ac, r);
        }

        /// <summary>
        /// Detaches the handlers before closing so no events from the closing socket reach this
        /// instance. Close errors are logged rather than thrown, and the finally block always
        /// clears IsConnected.
        /// </summary>
        public async Task Disconnect(bool waitForByeMessage = true)
        {
            try
            {                
                if (Socket != null)
                {
                    Socket.Closed -= Socket_Closed;
                    Socket.Opened -= Socket_Opened;
                    Socket.MessageReceived -= Socket_MessageReceived;
                    Socket.Error -= Socket_Error;
                    Socket.PasswordRequired -= Socket_PasswordRequired;
                    Socket.AccessCodeRequired -= Socket_AccessCodeRequired;
                    Socket.ModeratorApprovalRequired -= Socket_ModeratorApprovalRequired;
                    Socket.ModeratorApproved -= Socket_ModeratorApproved;
                    await Socket.Close(waitForByeMessage);
                    Socket = null;
                }
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Error(ex);
            }
            finally
            {
                IsConnected = false;                
            }
        }

        /// <summary>
        /// Does nothing when no socket is open.
        /// </summary>
        public async Task SendMessage(string json)
        {
            if (Socket == null)
                return;

            await Socket.SendMessage(json);
        }

        /// <summary>
        /// async void, so callers cannot await it or catch its errors. The default relationship is
        /// removed before the device leaves the list, and settings are saved before disconnecting.
        /// </summary>
        public async void Delete()
        {
            if (Relationship.Has(DiscoveryRelationshipFlags.Default))
            {
                Parent.SetAsDefault(this, DiscoveryRelationshipAction.Remove);
            }

            Parent.Remove(this);
            Parent.SaveSettings();
            await this.Disconnect();
            

            // Stops listening for model broadcasts, so a deleted device no longer reacts to
            // discovery updates.
            global::Lanterex.Platform.Messaging.CrossMessaging.Current.Unregister<DiscoveredDeviceModelMessage>(this);
        }      

        public override string ToString()
        {
            if(Model != null)
            {
                return Model.ToString();
            }

            return "IDiscoveredDevice is null...";
        }

        #region Handlers
        /// <summary>
        /// Each authentication handler stores the status reported by the socket before re-raising,
        /// so subscribers reading ConnectStatus see the new value.
        /// </summary>
        private void Socket_AccessCodeRequired(object sender, ICredentialEventArg e)
        {
            ConnectStatus = e.ConnectStatus;
            OnAccessCodeRequired(this, e);
        }

        private void Socket_PasswordRequired(object sender, ICredentialEventArg e)
        {
            ConnectStatus = e.ConnectStatus;
            this.Model.HasAdminPassword = "Y";
            OnPasswordRequired(this, e);
        }

        private void Socket_Closed(object sender, EventArgs e)
        {  
            IsConnected = false;
        }

        private void Socket_Error(object sender, IErrorEventArgs e)
        {
            if(e.Exception != null)
            {         
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Error, e.Exception.Message);
            }

            ConnectStatus = e.ConnectStatus;
            OnError(this, e);
        }

        /// <summary>
        /// Sends each socket message by its MessageType to the matching device field. Fields bound
        /// to the UI are written on the UI thread, and unknown types are ignored.
        /// </summary>
        private void Socket_MessageReceived(object sender, IMessageEventArgs e)
        {
            if (e.MessageType == MessageType.register)
            {
                try
                {
                // A failed read of the register id is logged, and ConnectionID keeps its previous
                // value.
                ConnectionID = e.GetValue<int>("id"); 
                }
                catch (Exception ex)
                {
                    CrossUtility.Current.DebugLogger.Error(ex);
                }
            }
            else if (e.MessageType == MessageType.unified_thumbnail_path)
            {
                JToken marker;
                // Reads value.path_sm from the parsed JSON. Nothing changes when the value key is
                // absent.
                if (((Sharelink.Toolkit.Wrapper.MessageEventArgs)e).ParsedJobject.TryGetValue("value", out marker))
                {
                    UnifiedThumbnailPath = marker.Value<string>("path_sm");
                }
            }
            else if (e.MessageType == MessageType.connection_count)
            {
                CrossUtility.Current.ExecuteOnUIThread(() =>
                {
                    this.Model.ConnectionCount = e.GetValue<int>("id").ToString();
                });
            }
            else if (e.MessageType == MessageType.confirm_mode)
            {
                // Maps the text mode to a numeric string: none gives "0", fixed gives "1" and
                // random gives "2". Other text leaves ConfirmMode unchanged.
                string mode = e.GetValue<string>("id");

                if (!String.IsNullOrEmpty(mode))
                {

                    if (String.Compare(mode, "none") == 0)
                    {
                        this.Model.ConfirmMode = "0";
                    }
                    else if (String.Compare(mode, "fixed") == 0)
                    {
                        this.Model.ConfirmMode = "1";
                    }

                    if (String.Compare(mode, "random") == 0)
                    {
                        this.Model.ConfirmMode = "2";
                    }
                }
            }
            else if (e.MessageType == MessageType.model)
            {
                // The id payload is a JSON object whose name and number fields become the model
                // name and part number.
                var jobj = JToken.Parse(e.GetValue<object>("id").ToString());
                CrossUtility.Current.ExecuteOnUIThread(() =>
                {
                    this.Model.ModelName = jobj.Value<string>("name");
                    this.Model.PartNumber = jobj.Value<string>("number");
                });
            }
            else if (e.MessageType == MessageType.name)
            {
                CrossUtility.Current.ExecuteOnUIThread(() =>
                {
                    this.Model.HostName = e.GetValue<string>("id");
                });
            }
            else if (e.MessageType == MessageType.file_extensions)
            {
                // Enumerates the child values of the id payload. For an object such as
                // {"image":["jpg","png"]}, each array is turned into text and split on quote,
                // bracket, comma, backslash and newline characters.
                var media = JToken.Parse(e.GetValue<object>("id").ToString()).Values();

                char[] delimiters = new char[] { '"', '[', ']', ',', '\\', '\n', '\u0014' };
                
                foreach (var file in media)
                {
                    var types = new List<string>();
                    var spt = file.ToString().Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

                    foreach (var t in spt)
                    {
                        // Indentation from the JSON text is left behind as whitespace-only pieces,
                        // and this check drops them.
                        if (!string.IsNullOrWhiteSpace(t))
                            types.Add(t);
                    }
                    
                    // Keys are the parent's JSON path, such as image. The first list stored for a
                    // key wins, and later messages do not overwrite it.
                    if (!Settings.Current.SupportedMediaTypes.ContainsKey(file.Parent.Path))
                        Settings.Current.SupportedMediaTypes.Add(file.Parent.Path, types);
                }
            }
            else if (e.MessageType == MessageType.DidRetrieveFirmware)
            {
                string[] versions = null;
                var id = e.GetValue<string>("id");
                if (!string.IsNullOrWhiteSpace(id))
                {
                    // Uses the parser's result when it is non-empty. Otherwise a version is
                    // rebuilt from the raw dotted text.
                    Model.Firmware = UnitVersion.parseFirmware(id);
                    if(string.IsNullOrEmpty(Model.Firmware))
                    {
                        versions = id.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                        // At least three dot-separated parts are needed. For example "2.5.12345"
                        // becomes "2.5.1234", because only the first four characters of the third
                        // part are kept, and "2.5.12" becomes "2.5." because its third part is
                        // shorter than four. With fewer than three parts, Firmware stays as the
                        // parser returned it.
                        if( versions.Length>=3 )
                        {
                            var major = versions[0];
                            var minor = versions[1];
                            var build = String.Empty;

                            if(versions[2].Length>=4)
                            build = versions[2].Substring(0, 4);

                            Model.Firmware = $"{major}.{minor}.{build}";
                        }
                    }
                }
            }
            else if (e.MessageType == MessageType.access_mode)
            {
                var value = e.GetValue<object>("id").ToString();
                var jobj = JToken.Parse(value);

                var mode = jobj.Value<string>("mode");
                var currentMode = jobj.Value<string>("current_mode");
                   
                // RuntimeOpen is the fallback. It is used for an unrecognised mode, and for a
                // runtime mode whose current_mode is neither full_control nor moderated.
                var accessMode = AccessMode.RuntimeOpen;

                if (mode == "full_control")
                    accessMode = AccessMode.Open;
                else if (mode == "moderated")
                    accessMode = AccessMode.Moderated;
                else if (mode == "runtime")
                {
                    if (currentMode == "full_control")
                        accessMode = AccessMode.RuntimeOpen;
                    else if (currentMode == "moderated")
                        accessMode = AccessMode.RuntimeModerated;
                }

                // Stored as the enum name text, because the model field is a string.
                Model.AccessMode = accessMode.ToString();

               }
        }

        /// <summary>
        /// Records the connection in the global settings before raising Connected, so handlers see
        /// the updated timestamp. The flag for the session-ended event is reset for the new
        /// session.
        /// </summary>
        private void Socket_Opened(object sender, EventArgs e)
        {
            Settings.Current.IsConnectedToDevice = true;
            Settings.Current.HasSessionEndedEventHandledByUI = false;
            LastConnected = DateTime.Now.ToString();
            Settings.Current.LastConnected = LastConnected;
            OnConnected(this, e);

        }

        private void Socket_ModeratorApproved(object sender, ICredentialEventArg e)
        {
            ConnectStatus = e.ConnectStatus;
            OnModeratorApproved(this, e);
        }
               
        private void Socket_ModeratorApprovalRequired(object sender, ICredentialEventArg e)
        {
            ConnectStatus = e.ConnectStatus;
            OnModeratorApprovalRequired(this, e);
        }

        /// <summary>
        /// Takes every status change from the wrapper base class. Connect subscribes to it through
        /// a cast, and Disconnect does not detach it.
        /// </summary>
        private void Socket_StatusChanged(object sender, ConnectStatus e)
        {
            ConnectStatus = e;
        }
        #endregion

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Only records that disposal ran, so repeated calls have no further effect.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }


        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
