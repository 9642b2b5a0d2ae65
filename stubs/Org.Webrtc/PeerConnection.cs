// Stand-in for Org.Webrtc, a plain stand-in of the WebRTC media engine: PeerConnection, its
// observer, ICE servers and states, session descriptions and ICE candidates. No media flows; the
// connection keeps the streams and descriptions it is given, answers CreateOffer with an offer
// built from its streams and the constraints, and reports each description set, calling the
// observers on a thread of its own as the engine's signalling thread does.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Org.Webrtc
{
    /// <summary>
    /// Unlike the WebRTC PeerConnection, this one gathers no ICE candidates and never calls a
    /// PeerConnection.IObserver; it only keeps the streams and descriptions it is given.
    /// </summary>
    public class PeerConnection : Java.Lang.Object
    {
        readonly List<MediaStream> streams = new List<MediaStream>();

        internal PeerConnection()
        {
        }

        public SessionDescription LocalDescription { get; private set; }

        public SessionDescription RemoteDescription { get; private set; }

        /// <summary>
        /// The offer has a video section for each track of the streams added, sending only unless
        /// the constraints ask to receive video (OfferToReceiveVideo), and a receive-only audio
        /// section when they ask to receive audio.
        /// </summary>
        public void CreateOffer(ISdpObserver observer, MediaConstraints constraints)
        {
            // The offer has no ice-ufrag, ice-pwd or fingerprint lines, which the engine's offers
            // carry.
            var asked = constraints.Mandatory.Concat(constraints.Optional).Where(c => c.Value == "true").Select(c => c.Key).ToList();
            var sdp = new StringBuilder("v=0\r\ns=-\r\nt=0 0\r\n");
            int mid = 0;
            foreach (var stream in streams)
            {
                foreach (var track in stream.VideoTracks)
                {
                    sdp.Append("m=video 9 UDP/TLS/RTP/SAVPF 96\r\na=mid:" + mid++ + "\r\na=" + (asked.Contains("OfferToReceiveVideo") ? "sendrecv" : "sendonly") + "\r\na=rtpmap:96 VP8/90000\r\na=msid:" + stream.Label + " " + track.Id + "\r\n");
                }
            }
            if (asked.Contains("OfferToReceiveAudio"))
            {
                sdp.Append("m=audio 9 UDP/TLS/RTP/SAVPF 111\r\na=mid:" + mid++ + "\r\na=recvonly\r\na=rtpmap:111 opus/48000/2\r\n");
            }
            var offer = new SessionDescription(SessionDescription.Type.Offer, sdp.ToString());
            Task.Run(() => observer.OnCreateSuccess(offer));
        }

        public void SetLocalDescription(ISdpObserver observer, SessionDescription sdp)
        {
            // The description is stored without being parsed, and success is always reported,
            // whereas the engine checks it against the signalling state and can call OnSetFailure.
            LocalDescription = sdp;
            Task.Run(() => observer.OnSetSuccess());
        }

        public void SetRemoteDescription(ISdpObserver observer, SessionDescription sdp)
        {
            RemoteDescription = sdp;
            Task.Run(() => observer.OnSetSuccess());
        }

        public bool AddStream(MediaStream stream)
        {
            streams.Add(stream);
            return true;
        }

        public void RemoveStream(MediaStream stream)
        {
            streams.Remove(stream);
        }

        public bool AddIceCandidate(IceCandidate candidate)
        {
            // The candidate is ignored; the engine's AddIceCandidate can return false, but this
            // one never does.
            return true;
        }

        public bool RemoveIceCandidates(IceCandidate[] candidates)
        {
            return true;
        }

        public interface IObserver : Android.Runtime.IJavaObject
        {
            void OnAddStream(MediaStream p0);

            void OnAddTrack(RtpReceiver p0, MediaStream[] p1);

            void OnDataChannel(DataChannel p0);

            void OnIceCandidate(IceCandidate p0);

            void OnIceCandidatesRemoved(IceCandidate[] p0);

            void OnIceConnectionChange(IceConnectionState p0);

            void OnIceConnectionReceivingChange(bool p0);

            void OnIceGatheringChange(IceGatheringState p0);

            void OnRemoveStream(MediaStream p0);

            void OnRenegotiationNeeded();

            void OnSignalingChange(SignalingState p0);
        }

        public class IceServer : Java.Lang.Object
        {
            public IceServer(string uri, string username, string password)
            {
                Uri = uri;
                Username = username;
                Password = password;
            }

            public string Uri { get; }

            public string Username { get; }

            public string Password { get; }
        }

        public class RTCConfiguration : Java.Lang.Object
        {
            public RTCConfiguration(IList<IceServer> iceServers)
            {
                IceServers = iceServers;
            }

            public IList<IceServer> IceServers { get; }
        }

        public enum IceConnectionState
        {
            New,
            Checking,
            Connected,
            Completed,
            Failed,
            Disconnected,
            Closed,
        }

        public enum IceGatheringState
        {
            New,
            Gathering,
            Complete,
        }

        public enum SignalingState
        {
            Stable,
            HaveLocalOffer,
            HaveLocalPranswer,
            HaveRemoteOffer,
            HaveRemotePranswer,
            Closed,
        }
    }

    public interface ISdpObserver : Android.Runtime.IJavaObject
    {
        void OnCreateSuccess(SessionDescription p0);

        void OnCreateFailure(string p0);

        void OnSetSuccess();

        void OnSetFailure(string p0);
    }

    public class SessionDescription : Java.Lang.Object
    {
        public SessionDescription(Type type, string description)
        {
            SdpType = type;
            Description = description;
        }

        public Type SdpType { get; }

        public string Description { get; set; }

        public enum Type
        {
            Offer,
            Pranswer,
            Answer,
        }
    }

    public class IceCandidate : Java.Lang.Object
    {
        public IceCandidate(string sdpMid, int sdpMLineIndex, string sdp)
        {
            SdpMid = sdpMid;
            SdpMLineIndex = sdpMLineIndex;
            Sdp = sdp;
        }

        public string SdpMid { get; }

        public int SdpMLineIndex { get; }

        public string Sdp { get; }

        public override string ToString()
        {
            return SdpMid + ":" + SdpMLineIndex + ":" + Sdp;
        }
    }

    public class MediaConstraints : Java.Lang.Object
    {
        public IList<KeyValuePair> Mandatory { get; } = new List<KeyValuePair>();

        public IList<KeyValuePair> Optional { get; } = new List<KeyValuePair>();

        public class KeyValuePair : Java.Lang.Object
        {
            public KeyValuePair(string key, string value)
            {
                Key = key;
                Value = value;
            }

            public string Key { get; }

            public string Value { get; }
        }
    }

    public class DataChannel : Java.Lang.Object
    {
    }

    public class RtpReceiver : Java.Lang.Object
    {
    }
}
