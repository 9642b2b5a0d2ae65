/*
 * Contract for connecting to a device through the connect wizard. The result comes back as a bool,
 * and the SuccessfullyConnected and Error events also report it.
 */
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using System;
using System.Threading.Tasks;

namespace Sharelink.Data.Abstractions.Services
{
	public interface IConnectDeviceService
	{
		Task<bool> Connect(ConnectWizardViewType connectWizardViewType, IDiscoveredDeviceViewModel Device);

		IDiscoveredDeviceViewModel	Device	{ get; }

		event EventHandler<IDiscoveredDeviceViewModel>			SuccessfullyConnected;
		event EventHandler<IErrorEventArgs>						Error;

		IConnectWizardViewModel		ConnectWizardVM { get; }

		Task AddManualDevice();

		void StopWaitingManuallyDevice(bool value = false);

		/// <summary>
		/// AttemptingToConnect is settable, so callers can mark an attempt as in progress.
		/// </summary>
		bool AttemptingToConnect { get; set; }
		void MergeConnectData();
	}
}
