/*
 * Describes a device found by discovery: its network addresses, firmware, part number and access
 * settings as strings, with read-only typed and boolean views, plus events for updates and
 * timeouts.
 */
using System;
using Lanterex.Data.Net;
using Lanterex.Platform;

namespace Lanterex.Data.Models
{
    /// <summary>
    /// Implementers must define equality and ordering between devices, and disposal.
    /// </summary>
    public interface IDiscoveredDevice : IComparable<IDiscoveredDevice>, IEquatable<IDiscoveredDevice>, IDisposable
    {
        string Id { get; }

        bool IsUnicast { get; set; }

        string MacAddress { get; set; }

        string MacAddressA { get; set; }

        string MacAddressB { get; set; }

        string IPAddress { get; set; }

        string IPAddressA { get; set; }

        string IPAddressB { get; set; }

        string HostName { get; set; }

        string Firmware { get; set; }

        string PartNumber { get; set; }

        string ConnectionCount { get; set; }

        string ConfirmMode { get; set; }

        string ModelName { get; set; }

        string ModeratorPassword { get; set; }

        string ParticipantPassword { get; set; }

        string AccessMode { get; set; }

        /// <summary>
        /// AccessMode is a flags enum, so one value can combine bits such as Moderated and
        /// RuntimeModerated.
        /// </summary>
        AccessMode AccessModeEnum { get; }

        ConfirmationMode ConfirmationModeEnum { get; }

        bool IsModeratorPasswordSet { get; }

        bool IsParticipantPasswordSet { get; }

        bool IsAcessCodeSet { get; }

        bool IsModerated { get; }

        string FullFirmwareVersion { get; set; }

        /// <summary>
        /// Takes another device record; Updated and DeviceTimeout use the same handler shape as the
        /// matching IDiscoveryService events.
        /// </summary>
        void Update(IDiscoveredDevice newDevice);

        event EventHandler<IDiscoveredDevice> Updated;

        event EventHandler<IDiscoveredDevice> DeviceTimeout;
        string DebugString { get; }
        ILog Log { get; }
    }
}
