/*
 * JSON mapping of an audio port with mute flag, gain, id and stream id. It inherits Info's
 * Id-keyed item store.
 */
using Newtonsoft.Json;

namespace Sharelink.Infrastructure.Model
{
    public class SessionAudioPorts : Info<ISessionAudioPorts>, ISessionAudioPorts
    {
        [JsonProperty("mute")]
        public bool MuteFlag { get; set; }
        [JsonProperty("gain")]
        public int Gain { get; set; }
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("stream_id")]
        public int stream_id { get; set; }
    }
}
