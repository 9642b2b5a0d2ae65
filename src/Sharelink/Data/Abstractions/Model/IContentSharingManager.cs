/*
 * Tracks locally shared file streams and WebRTC streams, which are built from JSON text, and
 * controls their audio mute state.
 */
using Sharelink.Data.Abstractions.Websocket;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sharelink.Data.Abstractions.Model
{
    public interface IContentSharingManager
    {
        event EventHandler IsAudioMutedChanged;

        List<IFileContentStream> SharedFileStreamList { get; }
        List<IWebRtcContentStream> SharedWebRtcStreamList { get; }

        /// <summary>
        /// These add methods take JSON text rather than typed objects, so the manager does its own
        /// parsing.
        /// </summary>
        void AddSharedFileNameToStream(string parsedJson);
        void AddSharedFileStream(string parsedJson);
        void AddSharedWebRtcStream(string parsedJson);
        void ClearSharedLocalStreams();

        /// <summary>
        /// Initialize hands the manager the WebSocket wrapper it works with.
        /// </summary>
        void Initialize(IWebSocketWrapper socket);

        Task StopSharingLocalStreamsAsync();

        void SetAudioMuteFiles(bool state);
        void SetAudioMute(string audioPortId, bool state);

        bool IsAllAudioMuted();
    }
}
