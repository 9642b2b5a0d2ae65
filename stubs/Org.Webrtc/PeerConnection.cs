// Stand-in for Org.Webrtc, a plain stand-in of the WebRTC media engine: PeerConnection, its
// observer, ICE servers and states, session descriptions and ICE candidates. No media flows and
// no observer is ever called; the connection only keeps the descriptions it is given.
using System.Collections.Generic;

namespace Org.Webrtc
{
    public class PeerConnection : Java.Lang.Object
    {
        internal PeerConnection()
        {
        }

        public SessionDescription LocalDescription { get; private set; }

        public SessionDescription RemoteDescription { get; private set; }

        public void CreateOffer(ISdpObserver observer, MediaConstraints constraints)
        {
        }

        public void SetLocalDescription(ISdpObserver observer, SessionDescription sdp)
        {
            LocalDescription = sdp;
        }

        public void SetRemoteDescription(ISdpObserver observer, SessionDescription sdp)
        {
            RemoteDescription = sdp;
        }

        public bool AddStream(MediaStream stream)
        {
            return true;
        }

        public void RemoveStream(MediaStream stream)
        {
        }

        public bool AddIceCandidate(IceCandidate candidate)
        {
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
