/*
 * Base model for a content stream: ids, audio and video ports, approval, type and a mute flag,
 * each held in a private backing field. InitializeUsingJson fills these from the object under the
 * message's "value" key and reports whether that key was present. It is virtual so that derived
 * types can extend the parsing.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.Websocket;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;

namespace Sharelink.Infrastructure.Model
{
    public class ContentStream : IContentStream
    {
        private int _streamId;
        private int _connectionId;
        private int _audioPortId;
        private int _videoPortId;
        private bool _isApproved;
        private StreamType _streamType;
        public int StreamId
        {
            get
            {
                return _streamId;
            }

            set
            {
                _streamId = value;
            }
        }

        public int ConnectionId
        {
            get
            {
                return _connectionId;
            }

            set
            {
                _connectionId = value;
            }
        }

        public int AudioPortId
        {
            get
            {
                return _audioPortId;
            }

            set
            {
                _audioPortId = value;
            }
        }

        public int VideoPortId
        {
            get
            {
                return _videoPortId;
            }

            set
            {
                _videoPortId = value;
            }
        }

        public bool IsApproved
        {
            get
            {
                return _isApproved;
            }

            set
            {
                _isApproved = value;
            }
        }

        public StreamType StreamType
        {
            get
            {
                return _streamType;
            }

            set
            {
                _streamType = value;
            }
        }

        private bool _isAudioMuted;
        public bool IsAudioMuted
        {
            get
            {
                return _isAudioMuted;
            }

            set
            {
                _isAudioMuted = value;
            }
        }

        /// <summary>
        /// Every non-null input yields audio_video, since that is both the default and the only
        /// case tested; for example "screen" also gives audio_video. A null type throws
        /// NullReferenceException from Equals.
        /// </summary>
        public static StreamType ConvertStringToStreamType(string type)
        {
            StreamType t = StreamType.audio_video;
            if (type.Equals("audio_video"))
            {
                t = StreamType.audio_video;
            }
            return t;
        }

        /// <summary>
        /// Malformed text makes JObject.Parse throw rather than return false. Keys missing under
        /// "value" come back as 0, false or null, and a null "type" then throws in
        /// ConvertStringToStreamType. Properties are assigned in order, so a throw partway through
        /// leaves the earlier ones already set on this object.
        /// </summary>
        public virtual bool InitializeUsingJson(string parsedJson)
        {
            JObject json = JObject.Parse(parsedJson);
            JToken token = null;
            if (json == null) { throw new InvalidOperationException("Cannot get Value from JToken"); }

            if (json.TryGetValue("value", out token))
            {
                this.StreamId = token.Value<int>("id");
                this.ConnectionId = token.Value<int>("connection_id");
                this.IsApproved = token.Value<bool>("approved");
                this.AudioPortId = token.Value<int>("audio_port_id");
                this.VideoPortId = token.Value<int>("video_port_id");
                this.StreamType = ContentStream.ConvertStringToStreamType(token.Value<string>("type"));
                return true;
            }
            return false;
        }
    }
}
