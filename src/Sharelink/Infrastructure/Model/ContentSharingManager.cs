/*
 * Keeps the process-wide lists of shared file streams and WebRTC content streams, filled from JSON
 * text and emptied on teardown. One lazily created instance holds both lists and the socket given
 * to Initialize. Initialize must run before StopSharingLocalStreamsAsync or SetAudioMuteFiles,
 * because both send through that socket. The Add methods parse JSON into new stream objects and
 * append them only when parsing succeeds. AddSharedFileNameToStream finds an existing file stream
 * by the numeric id in a uri. Mute flags are set per audio port and raise IsAudioMutedChanged, and
 * IsAllAudioMuted checks both lists together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.Websocket;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using System.Text.RegularExpressions;

namespace Sharelink.Infrastructure.Model
{
    public sealed class ContentSharingManager: IContentSharingManager
    {
        #region singleton

        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe creation, so the private constructor runs once
        /// even if several threads read Instance first at the same time.
        /// </summary>
        private static readonly Lazy<ContentSharingManager> _lazyInstance = new Lazy<ContentSharingManager>(() => new ContentSharingManager());
        /// <summary>
        /// Null until Initialize runs; the sending methods use it without a null check.
        /// </summary>
        private IWebSocketWrapper _webSocket;

        // Private constructor 
        private ContentSharingManager()
        {
            SharedFileStreamList = new List<IFileContentStream>();
            SharedWebRtcStreamList = new List<IWebRtcContentStream>();
        }

        public static ContentSharingManager Instance
        {
            get { return _lazyInstance.Value; }
        }
        #endregion

        /// <summary>
        /// Captures the digits between "am/" and the next slash; for example "x/am/42/play" yields
        /// "42".
        /// </summary>
        private const string StreamIdPattern = @"am/(?<ID>\d+)/";
        private static Regex StreamIdRegex = null;

        public List<IFileContentStream> SharedFileStreamList { get; }
        public List<IWebRtcContentStream> SharedWebRtcStreamList { get; } 

        public event EventHandler IsAudioMutedChanged;

        private void OnAudioMutedChanged(object sender, EventArgs e)
        {
            this.IsAudioMutedChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Both lists are emptied before the new socket is stored, so streams tracked under an
        /// earlier socket are dropped without any stop or delete messages being sent.
        /// </summary>
        public void Initialize(IWebSocketWrapper socket)
        {
            ClearSharedLocalStreams();
            _webSocket = socket;
        }

        private bool HasSharedFileStream
        {
            get { return SharedFileStreamList.Count > 0; }
        }

        #region AddShared
        /// <summary>
        /// The id comes from "uri" and the name from "value". If "uri" is absent, has no
        /// "am/&lt;digits&gt;/" part, or matches no tracked stream, the name is not stored
        /// anywhere.
        /// </summary>
        public void AddSharedFileNameToStream(string parsedJson)
        {
            JObject json = JObject.Parse(parsedJson);
            JToken token = null;
            if (json == null) { throw new InvalidOperationException("Cannot get Value from JToken"); }

            IFileContentStream Stream = null;
            if (json.TryGetValue("uri", out token))
            {
                int streamId;
                if (int.TryParse(GetStreamID(token.ToString()), out streamId))
                {
                    // If several streams share the id, only the first one added gets the name.
                    Stream = this.SharedFileStreamList.FirstOrDefault(st => st.StreamId == streamId);
                }
            }
            if (json.TryGetValue("value", out token))
            {
                if (Stream != null)
                {
                    Stream.FileNameOnBox = token.ToString();
                }
            }
        }

        /// <summary>
        /// A stream whose InitializeUsingJson returns false (no "value" key) is discarded and never
        /// tracked.
        /// </summary>
        public void AddSharedFileStream(string parsedJson)
        {
            IFileContentStream Stream = null;
            Stream = new FileContentStream();
            if (Stream.InitializeUsingJson(parsedJson))
                this.SharedFileStreamList.Add(Stream);
        }

        public void AddSharedWebRtcStream(string parsedJson)
        {
            IWebRtcContentStream Stream = null;
            Stream = new WebRtcContentStream();
            if (Stream.InitializeUsingJson(parsedJson))
                this.SharedWebRtcStreamList.Add(Stream);
        }
        #endregion

        #region Remove
        /// <summary>
        /// Loops over ToList copies so the lists are not enumerated directly across the awaits.
        /// WebRTC streams go first, then file streams; for each one, stop is sent before delete.
        /// The lists are cleared only after every send completes, so a throwing send leaves them
        /// intact.
        /// </summary>
        public async Task StopSharingLocalStreamsAsync()
        {
            foreach (IWebRtcContentStream stream in this.SharedWebRtcStreamList.ToList())
            {
                if (stream != null)
                {
                    await _webSocket.SendMessage(Message.StopStream(stream.StreamId.ToString()), true);
                    await _webSocket.SendMessage(Message.DeleteStream(stream.ConnectionId, stream.StreamId), true);
                }
            }

            foreach (IFileContentStream stream in this.SharedFileStreamList.ToList())
            {
                if (stream != null)
                {
                    await _webSocket.SendMessage(Message.StopStream(stream.StreamId.ToString()), true);
                    await _webSocket.SendMessage(Message.DeleteStream(stream.ConnectionId, stream.StreamId), true);
                }
            }
            ClearSharedLocalStreams();
        }

        public void ClearSharedLocalStreams()
        {
            this.SharedWebRtcStreamList.Clear();
            this.SharedFileStreamList.Clear();
        }
        #endregion

        /// <summary>
        /// Sends one mute message per file stream only; WebRTC streams are skipped, and no local
        /// IsAudioMuted flag is changed and no event is raised here.
        /// </summary>
        public void SetAudioMuteFiles(bool state)
        {
            foreach (IFileContentStream stream in this.SharedFileStreamList)
            {
                _webSocket.Send(Message.SetMuteState(stream.AudioPortId, state).ToString());
            }
        }
        
        /// <summary>
        /// Returns an empty string when nothing matches (for example "am/x/"), which int.TryParse
        /// then rejects in AddSharedFileNameToStream.
        /// </summary>
        public static string GetStreamID(string playStreamUri)
        {
            string ID = string.Empty;
            if (StreamIdRegex == null)
            {
                StreamIdRegex = new Regex(StreamIdPattern, RegexOptions.Compiled);
            }
            var match = StreamIdRegex.Match(playStreamUri);
            if (match.Success)
            {
                ID = match.Groups["ID"].Value;
            }
            return ID;
        }

        /// <summary>
        /// Ports are compared as text, so "5" matches port 5 but "05" does not. File streams are
        /// searched first, and WebRTC streams only if no file stream matches. Only the first match
        /// is updated, and the event fires whenever a match is found, even if the state is
        /// unchanged.
        /// </summary>
        public void SetAudioMute(string audioPortId, bool state)
        {
            if (SharedFileStreamList.Any(s => s.AudioPortId.ToString().Equals(audioPortId)))
            {
                SharedFileStreamList.Where(s => s.AudioPortId.ToString().Equals(audioPortId)).FirstOrDefault().IsAudioMuted = state;
                OnAudioMutedChanged(this, EventArgs.Empty);
            }
            else
            {
                if (SharedWebRtcStreamList.Any(s => s.AudioPortId.ToString().Equals(audioPortId)))
                {
                    SharedWebRtcStreamList.Where(s => s.AudioPortId.ToString().Equals(audioPortId)).FirstOrDefault().IsAudioMuted = state;
                    OnAudioMutedChanged(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// All returns true on an empty list, so with no tracked streams this reports true.
        /// </summary>
        public Boolean IsAllAudioMuted()
        {
            if (SharedFileStreamList.All(s => s.IsAudioMuted))
                return SharedWebRtcStreamList.All(s => s.IsAudioMuted);
            else
                return false;
        }
    }
}
