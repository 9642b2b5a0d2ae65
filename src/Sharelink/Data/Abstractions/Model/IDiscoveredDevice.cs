/*
 * Contract for a device found by discovery. It holds string fields for addresses, host name,
 * firmware and modes, typed views of the access and confirmation modes, and update and timeout
 * events. It also supports comparison, equality, disposal and property change notification.
 */
using Sharelink.Data.Abstractions.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Sharelink.Data.Abstractions.Model
{
	public interface IDiscoveredDevice :
		INotifyPropertyChanged, IComparable<IDiscoveredDevice>, IEquatable<IDiscoveredDevice>, IDisposable
	{
        string Id { get; set; }
        string MacAddress { get; set; }
        string MacAddressA { get; set; }
        string MacAddressB { get; set; }
        string IPAddress { get; set; }
        string IPAddressA { get; set; }
        string IPAddressB { get; set; }
        string HostName { get; set; }
        string Firmware { get; set; }
        string PartNumber { get; set; }
        /// <summary>
        /// Values such as HasAdminPassword and ConnectionCount are strings, so any numeric or
        /// boolean use needs parsing.
        /// </summary>
        string HasAdminPassword { get; set; }
        string ConnectionCount { get; set; }
		bool AtLeastOneConnected { get; }
		string ConfirmMode { get; set; }
        string ModelName { get; set; }

		/// <summary>
		/// The enum-typed members are get-only, while the string AccessMode and ConfirmMode are
		/// settable.
		/// </summary>
		AccessMode AccessModeEnum { get; }
		ConfirmationMode ConfirmationModeEnum { get; }

		string AccessMode { get; set; }
		bool PasswordMaskMode { get; set; }
		string AddressField { get; }

		bool IsAcessCodeSet { get; }
		bool IsModerated { get; }

		bool IsUnicast { get; set; }
		string FullFirmwareVersion { get; set; }

		string PresentationMode { get; set; }

        /// <summary>
        /// Update takes a dictionary that maps string keys to string values.
        /// </summary>
        void Update(IDictionary<string, string> values);

        event EventHandler<IDiscoveredDevice> Updated;
        event EventHandler<IDiscoveredDevice> DeviceTimeout;

        string DebugString {get;}

        void StopTimer();
        void StartTimer();
	}
}
