using System;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Data.Abstractions.ViewModels;

namespace Lanterex.Platform.Net
{
    /// <summary>
    /// A credential request together with the device it is about. The status of the app's
    /// credential arguments is carried over by name, so ConnectStatus.PasswordRequired becomes
    /// WebSocketStatus.PasswordRequired; a status WebSocketStatus has no name for becomes Unknown.
    /// </summary>
    public class CredentialExtendedEventArgs : EventArgs, ICredentialExtendedEventArg
    {
        public CredentialExtendedEventArgs(IDiscoveredDeviceViewModel activeDevice, Sharelink.Data.Abstractions.Websocket.ICredentialEventArg e)
        {
            ActiveDevice = activeDevice;
            Username = e.Username;
            Password = e.Password;
            AccessCode = e.AccessCode;
            ConnectStatus = Enum.TryParse(e.ConnectStatus.ToString(), out WebSocketStatus status) ? status : WebSocketStatus.Unknown;
        }

        public IDiscoveredDeviceViewModel ActiveDevice { get; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string AccessCode { get; set; }

        public WebSocketStatus ConnectStatus { get; set; }
    }
}
