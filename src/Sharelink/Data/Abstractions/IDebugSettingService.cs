/*
 * Contract for a debug settings view model. It exposes tunable numeric ranges, ping and Wi-Fi
 * counters, log and timestamp text, and a command that restores defaults.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions
{
	public interface IDebugSettingService :
		Lanterex.Platform.Abstractions.IViewModelBase,
		IDisposable
	{
		IEnumerable<object> WiFiItems { get; }

		/// <summary>
		/// Each tunable setting comes as a Minimum, Maximum and Value triple of doubles, repeated
		/// for bandwidth, the timeouts and the video bitrate.
		/// </summary>
		double	BandwidthMinimum { get; set; }
		double	BandwidthMaximum { get; set; }
		double	BandwidthValue { get; set; }

		double	ReceiveDelayTimeoutMinimum { get; set; }
		double	ReceiveDelayTimeoutMaximum { get; set; }
		double	ReceiveDelayTimeoutValue { get; set; }

		double	ReceiveTimeoutMinimum { get; set; }
		double	ReceiveTimeoutMaximum { get; set; }
		double	ReceiveTimeoutValue { get; set; }

		double	VariableVideoBitrateMinimum { get; set; }
		double	VariableVideoBitrateMaximum { get; set; }
		double	VariableVideoBitrateValue { get; set; }

		/// <summary>
		/// These counters expose only getters here, unlike the read/write settings above.
		/// </summary>
		int		PingSentCount { get; }
		int		PingReceiveCount { get; }
		int		WiFiConnectedCount { get; }
		int		WiFiDisconnectedCount { get; }

		string	WebRTCLog { get; set; }

		string	LostConnectionTimeStamp { get; set; }

		double	ConnectTimeoutMinimum { get; set; }
		double	ConnectTimeoutMaximum { get; set; }
		double	ConnectTimeoutValue { get; set; }

		ICommand RestoreDefaultsCommand { get; }

		/// <summary>
		/// WiFiStatusChanged carries its payload as a plain object, so handlers must cast it
		/// themselves.
		/// </summary>
		event EventHandler<object> WiFiStatusChanged;

		void PingSent();
		void PingReceived();
		void ResetPingCounts();

		void WiFiConnectionChanged(bool isConnected);

		void Reset();
	}
}
