namespace Sharelink.Data.Abstractions.Websocket
{
  /// <summary>
  /// Handlers fill in the credential argument to answer an authentication request.
  /// </summary>
  public delegate void AuthenticationRequiredEventHandler(object sender, ICredentialEventArg e);

  /// <summary>
  /// Why a socket closed, so the UI can tell a user disconnect from a server, moderator or network
  /// cause.
  /// </summary>
  public enum ConnectionClosedIdentity
  {
    UnKnown,
    ClosedBySelf,
    ClosedByClient,
    ClosedByServer,
    ClosedByModerator,

    /// <summary>
    /// Identity is used when the SUIT device has entered a Standby mode (Auto-Standby, Manual Standby)
    /// </summary>
    ClosedByServerForStandbyMode,
    /// <summary>
    /// Identity is used when the SUIT device has entered a reboot mode
    /// </summary>
    ClosedByServerForSystemReset,

    /// <summary>
    /// The connection dropped without a close from either side.
    /// </summary>
    LostConnection,
    // bye reason "Start of presentation."; the session ends for Expo mode
    ExpoMode,
    CloseDuringAuthWizard,
    CloseWhileConnecting,
    DisconnectedByTimer,
    UserLogout,
    InActive,
    CurrentConnectionBumped,
    UserDeclined,
    Initiated,
    Received,
    NormalClosure,
    // disconnect event naming this connection
    disconnected_by_ow,
    // disconnect event naming another connection while not moderated
    disconnected_by_mode_ow
  }
}
