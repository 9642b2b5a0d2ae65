/*
 * Maps a JSON video port record onto properties through Newtonsoft JsonProperty names, so keys
 * such as "x", "xwindow" and "stream_id" bind to differently named C# properties; it exposes the
 * data as ISessionVideoPorts.
 */
using Newtonsoft.Json;
using Sharelink.Data.Abstractions.Model;

namespace Sharelink.Infrastructure.Model
{
    public class SessionVideoPorts : Info<ISessionVideoPorts>, ISessionVideoPorts
    {
        [JsonProperty("mute")]
        public bool MuteFlag { get; set; }
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("gain")]
        public int gain { get; set; }
        [JsonProperty("x")]
        public int xCordinates { get; set; }
        [JsonProperty("y")]
        public int yCordinates { get; set; }
        [JsonProperty("z")]
        public int zCordinates { get; set; }
        [JsonProperty("xwindow")]
        public int xWindowHandler { get; set; }
        [JsonProperty("width")]
        public int width { get; set; }
        [JsonProperty("height")]
        public int height { get; set; }
        [JsonProperty("title")]
        public string title { get; set; }
        /// <summary>
        /// The nested "thumbnails" JSON object is read into a Thumbnails instance.
        /// </summary>
        [JsonProperty("thumbnails")]
        public Thumbnails thumbnails { get; set; }
         [JsonProperty("stream_id")]
        public int stream_id { get; set; }
    }
}
