using System;

namespace Lanterex.Data.Net
{
    /// <summary>
    /// New as of SPZ1-A Control Software v2.00
    /// </summary>
    [Flags]
    public enum AccessMode
    {
        /// <summary>
        /// Old spz1 devices do not report it we assume it is a disallowed device if it reports this.
        /// </summary>
        None = 0,

        /// <summary>
        /// No password is set no moderator exists for PRA operations
        /// </summary>
        Open = 1 << 0,

        /// <summary>
        /// A moderator exists who has total control of PRA operations
        /// </summary>
        Moderated = 1 << 1,

        /// <summary>
        /// No password is set no moderator exists for PRA operations, at this moment so the device is open at Runtime.
        /// </summary>
        RuntimeOpen = 1 << 2,

        /// <summary>
        /// A moderator exists who has total control of PRA operations, obviously, the device is also moderated at Runtime.
        /// </summary>
        RuntimeModerated = 1 << 3
    }
}
