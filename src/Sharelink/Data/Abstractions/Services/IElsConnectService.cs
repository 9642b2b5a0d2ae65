/*
 * Contract for an ELS connection. It connects with credentials and disconnects, and exposes the
 * connection id, upload path, token and thumbnail path, along with connection state and errors.
 */
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using System;
using System.Threading.Tasks;

namespace Sharelink.Data.Abstractions.Services
{
	public interface IElsConnectService : IDisposable
	{
		void Disconnect();
		Task<bool> ConnectAsync(ICredentials c);

		ConnectProperty ConnectIdentity { get; }

		int ConnectionId { get; }

		string UploadPath { get; }

		bool IsConnected { get; }

		string AuthenticationToken { get; }

		string UnifiedThumbnailPath { get; }

		/// <summary>
		/// Connect attempts are counted. HasExceededConnectAttempts reports whether the limit has
		/// been passed, and ResetConnectAttemptCount starts the count again.
		/// </summary>
		void ResetConnectAttemptCount();
		int ConnectAttemptCount { get; }
		bool HasExceededConnectAttempts { get; }

        IDiscoveredDeviceViewModel GetActiveDevice();

        event EventHandler<IErrorEventArgs> Error;

		event EventHandler<IDiscoveredDeviceViewModel> Connected;

		/// <summary>
		/// AuthenticationRequired uses the extended credential args, so handlers also receive the
		/// active device.
		/// </summary>
		event AuthenticationRequiredExtendedEventHandler AuthenticationRequired;
	}
}
