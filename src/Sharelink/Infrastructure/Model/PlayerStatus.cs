/*
 * JSON mapping of a player's status: a numeric code, text and URI, with one nested UriStatus for
 * the main URI and one for the clip URI. Each UriStatus holds a status string, a detail string and
 * its URI.
 */
using Newtonsoft.Json;

namespace Sharelink.Infrastructure.Model
{
    public class PlayerStatus
    {
        [JsonProperty("clipUriStatus")]
        public UriStatus ClipUriStatus { get; set; }

        [JsonProperty("status")]
        public long Status { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("uri")]
        public string Uri { get; set; }

        [JsonProperty("uriStatus")]
        public UriStatus UriStatus { get; set; }
    }

    public class UriStatus
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("statusDetail")]
        public string StatusDetail { get; set; }

        [JsonProperty("uri")]
        public string Uri { get; set; }
    }

}
