using System.ComponentModel;
using Sharelink.Data.Abstractions.Enums;using System.Threading.Tasks;
using System.Windows.Input;
using Sharelink.Data.Abstractions.Model;
using System;
using Sharelink.Data.Abstractions.Websocket;

namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// One device found on the network or added by hand, with its settings, credentials and socket.
  /// </summary>
  public interface IDiscoveredDeviceViewModel:INotifyPropertyChanged,System.IDisposable
  {
    /// <summary>
    /// Relationship flags record whether the device is manual, favorite or default.
    /// </summary>
    DiscoveryRelationshipFlags Relationship { get; set; }
    ConnectProperty ConnectProperty { get; set; }
    ConnectStatus ConnectStatus { get; }

    bool IsManualDevice { get; }
    bool IsFavoriteDevice { get; }

    bool IsLastConnected { get; }
    bool IsDefaultDevice { get; }
    /// <summary>
    /// Socket connection ID, used to tell this client's streams from others'.
    /// </summary>
    int ConnectionID { get; }
    string UnifiedThumbnailPath { get; }

    string FavoritesIcon { get; }
    string DefaultIcon { get; }
    string DiscoveryMethodIcon { get; }
   


      //Wrapper for the property in the settings file. This property is not in the settings
      //file.  it its only used to display a 'last connected time' to the UI
      string LastConnected { get; set; }

    bool IsModerated { get; set; }
    Version FirmwareVersion { get; set; }
    IDiscoveredDevice Model { get; set; }
    IDiscoveryViewModel Parent { get; set; }

    /// <summary>
    /// Allows to display two icon for each device
    ///     an icon to show its favorite
    ///     other icon to show any other icon we can think of in the future
    /// </summary>
    string ProfileGroupIcon { get; set; }

    string ConnectionCountBadgeIcon { get; set; }




    #region Commands

    ICommand SetFavoriteCommand { get; }
    ICommand SetDefaultCommand { get; }
    ICommand DeleteCommand { get; }
    ICommand ClearRememberMeCommand { get; }
    ICommand ClearRememberRoleCommand { get; }
    ICommand ClearRememberPasswordCommand { get; }
    ICommand ClearRememberAccessCodeCommand { get; }
    ICommand ClearRememberMeAndRemoveFromRememberMeListCommand { get; }
    #endregion

    /// <summary>
    /// Credentials are stored per device and fill in Connect when arguments are left empty.
    /// </summary>
    ICredentials Credentials { get; set; }

    IWebSocketWrapper Socket { get; set; }

    bool CanConnect { get; set; }

    void Delete();

    /// <summary>
    /// Passing null keeps the current Model and only re-wires its change subscriptions.
    /// </summary>
    void ForceSubscriptionModelOnModelUpdated(IDiscoveredDevice model = null);
    Task<bool> Connect();
    /// <summary>
    /// Empty strings and Role.None mean "not supplied"; connectTimeout is in milliseconds, 7500
    /// being 7.5 seconds.
    /// </summary>
    Task<bool> Connect(string username = "", string password = "", string accessCode = "", Role role = Role.None, int connectTimeout = 7500);
    Task SendMessage(string json);
    /// <summary>
    /// With waitForByeMessage true, closing waits for the server's goodbye before the socket drops.
    /// </summary>
    Task Disconnect(bool waitForByeMessage = true);
    bool IsConnected { get; }

    string PresentationMode { get; set; }
    IAirplay Airplay { get; set; }
    void MergeConnectData();


    #region Websocket
    /// <summary>
    /// These events ask the UI for a password, an access code or moderator approval during connect;
    /// the handler fills the event argument.
    /// </summary>
    event AuthenticationRequiredEventHandler PasswordRequired;
    event AuthenticationRequiredEventHandler AccessCodeRequired;
    event AuthenticationRequiredEventHandler ModeratorApprovalRequired;
    event AuthenticationRequiredEventHandler ModeratorApproved;
    event EventHandler<IErrorEventArgs> Error;


    event EventHandler Connected;
    #endregion
  }
}
