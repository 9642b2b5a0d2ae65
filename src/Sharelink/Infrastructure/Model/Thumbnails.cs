/*
 * Holds the thumbnail part of a video port record; the JSON keys path, path_sm, height and width
 * map onto the renamed properties.
 */
using Newtonsoft.Json;
using Sharelink.Data.Abstractions.Model;

namespace Sharelink.Infrastructure.Model
{
    public class Thumbnails: IThumbnails
    {
        [JsonProperty("path")]
        public string thumbnailpath { get; set; }
		[JsonProperty("path_sm")]
		public string thumbnailpathsm { get; set; }
        [JsonProperty("height")]
        public int thumbnailheight { get; set; }
        [JsonProperty("width")]
        public int thumbnailwidth { get; set; }
    }
}
