/*
 * JSON mapping of one session stream: type, approval flag, id, owning connection id, video port id
 * and shared age. It inherits Info, which keeps its ports keyed by Id.
 */
using Newtonsoft.Json;
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Infrastructure.Model
{
    public class SessionStream : Info<ISessionPort>, ISessionStream
    {
        [JsonProperty("async_uri_template")]
        public string AsyncUriTemplate { get; set; }
        [JsonProperty("type")]
        public SessionStreamType Type { get; set; }
        [JsonProperty("approved")]
        public bool IsApproved { get; set; }
        [JsonProperty("id")]
        public int Id { get; set; }
        /// <summary>
        /// Refers back to the Id of the SessionConnection whose stream ids list this stream.
        /// </summary>
        [JsonProperty("connection_id")]
        public int ConnectionId { get; set; }
        [JsonProperty("video_port_id")]
        public int VideoPortId { get; set; }
        [JsonProperty("shared_age")]
        public int SharedAge { get; set; }
    }
}
