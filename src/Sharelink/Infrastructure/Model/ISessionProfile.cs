/*
 * Per-session profile data: user name, device name and border colour, each a settable string.
 */
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Websocket;

namespace Sharelink.Infrastructure.Model
{
    public interface ISessionProfile
    {
        string UserName { get; set; }
        string DeviceName { get; set; }
        string BorderColor { get; set; }
    }
}
