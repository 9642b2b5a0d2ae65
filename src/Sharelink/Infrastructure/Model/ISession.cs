using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Model;

namespace Sharelink.Infrastructure.Model
{
    /// <summary>
    /// Internal to this assembly; holds the current mode and list interval.
    /// </summary>
    internal interface ISession
    {
        /// <summary>
        /// Current Mode
        /// </summary>
        SessionModeType ModeType { get; set; }
        /// <summary>
        /// To identify the active list 
        /// </summary>
        int interval { get; set; }
        
    }
}
