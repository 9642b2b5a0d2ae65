/*
 * JSON mapping of one session connection: profile, origin type, approval and moderator flags, age,
 * upload path, and the ids of its streams and audio and video ports. It inherits Info, which keeps
 * session streams keyed by their Id.
 */
using Newtonsoft.Json;
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Infrastructure.Model
{
    public class SessionConnection : Info<ISessionStream>, ISessionConnection
    {
        [JsonProperty("profile")]
        public SessionProfile Profile { get; set; }
        [JsonProperty("async_uri_template")]
        public string AsyncUriTemplate { get; set; }
        [JsonProperty("type")]
        public ConnectionOriginType Type { get; set; }
        [JsonProperty("approved")]
        public bool IsApproved { get; set; }
        [JsonProperty("moderator")]
        public bool IsModerator { get; set; }
        /// <summary>
        /// Nullable elements let JSON arrays containing null be read without error.
        /// </summary>
        [JsonProperty("stream_ids")]
        public int?[] StreamIds { get; set; }
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("audio_port_ids")]
        public int?[] AudioPortIds { get; set; }
        [JsonProperty("video_port_ids")]
        public int?[] VideoPortIds { get; set; }
        [JsonProperty("age")]
        public int Age { get; set; }
        [JsonProperty("uf_upload_path")]
        public string UploadPath { get; set; }
    }
}
