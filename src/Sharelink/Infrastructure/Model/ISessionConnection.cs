/*
 * Connection contract: an identified collection of session streams. It also holds nullable int
 * arrays of stream, audio port and video port ids, plus an origin type, an age, an upload path and
 * an async URI template.
 */
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Infrastructure.Model
{
    public interface ISessionConnection : IInfo<ISessionStream>, ISessionIdentity
    {
        int?[] StreamIds { get; set; }
        int?[] AudioPortIds { get; set; }
        int?[] VideoPortIds { get; set; }
        ConnectionOriginType Type { get; set; }
        int Age { get; set; }
        string UploadPath { get; set; }
        string AsyncUriTemplate { get; set; }
    }
}
