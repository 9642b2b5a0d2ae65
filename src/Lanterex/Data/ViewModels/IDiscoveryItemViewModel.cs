/*
 * Describes a device entry for display, mirroring many discovered-device fields with every member
 * settable, and with access and confirmation modes held only as strings rather than enums.
 */
using System;

namespace Lanterex.Data.ViewModels
{
    public interface IDiscoveryItemViewModel : IComparable<IDiscoveryItemViewModel>, IEquatable<IDiscoveryItemViewModel>
    {

        string Id { get; set; }
        string IPAddress { get; set; }

        string IPAddressA { get; set; }

        string IPAddressB { get; set; }

        string MacAddress { get; set; }

        string MacAddressA { get; set; }

        string MacAddressB { get; set; }
        string HostName { get; set; }
        string Firmware { get; set; }
        string FullFirmwareVersion { get; set; }
        string AccessMode { get; set; }

        string ConfirmationMode { get; set; }

        bool IsUnicast { get; set; }

        string ConnectionCount { get; set; }

        /// <summary>
        /// Read-only on IDiscoveredDevice; here this flag is set separately from the password
        /// string.
        /// </summary>
        bool IsModeratorPasswordSet { get; set; }

        string ModeratorPassword { get; set; }

        bool IsParticipantPasswordSet { get; set; }

        string ParticipantPassword { get; set; }

        /// <summary>
        /// Header has no counterpart on IDiscoveredDevice.
        /// </summary>
        string Header { get; set; }

        bool IsAcessCodeSet { get; set; }

        bool IsModerated { get; set; }
    }

}
