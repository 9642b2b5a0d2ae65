/*
 * JSON mapping of a port with its own id and its stream's id.
 */
using Newtonsoft.Json;

namespace Sharelink.Infrastructure.Model
{
    public class SessionPort : ISessionPort
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("stream_id")]
        public int stream_id { get; set; }
    }
}
