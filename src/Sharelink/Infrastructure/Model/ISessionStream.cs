/*
 * Stream contract: an identified collection of session ports. It also records a stream type, an
 * approval flag, a connection id, a video port id, a shared age and an async URI template.
 */
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Infrastructure.Model
{
    public interface ISessionStream : IInfo<ISessionPort>, ISessionIdentity
    {
        string AsyncUriTemplate { get; set; }
        SessionStreamType Type { get; set; }
        bool IsApproved { get; set; }
        int ConnectionId { get; set; }
        int VideoPortId { get; set; }
        int SharedAge { get; set; }
    }
}
