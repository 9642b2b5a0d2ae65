// Stand-in for Org.Webrtc, a plain stand-in of the WebRTC media engine: the factory, media
// streams and tracks, the EGL context and the screen capturer. Nothing is captured or encoded;
// objects only keep what they are given.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Media.Projection;

namespace Org.Webrtc
{
    public class PeerConnectionFactory : Java.Lang.Object
    {
        public PeerConnectionFactory(Options options)
        {
        }

        public static void InitializeInternalTracer()
        {
        }

        public static void InitializeFieldTrials(string fieldTrialsInitString)
        {
        }

        public static bool InitializeAndroidGlobals(Context context, bool initializeAudio, bool initializeVideo, bool videoHwAcceleration)
        {
            return true;
        }

        public void SetVideoHwAccelerationOptions(EglBase.IContext localEglContext, EglBase.IContext remoteEglContext)
        {
        }

        public PeerConnection CreatePeerConnection(IList<PeerConnection.IceServer> iceServers, MediaConstraints constraints, PeerConnection.IObserver observer)
        {
            // The ICE servers, constraints and observer are ignored, whereas the engine uses them
            // and reports connection events to the observer.
            return new PeerConnection();
        }

        public MediaStream CreateLocalMediaStream(string label)
        {
            return new MediaStream(label);
        }

        public VideoSource CreateVideoSource(IVideoCapturer capturer)
        {
            return new VideoSource();
        }

        public VideoTrack CreateVideoTrack(string id, VideoSource source)
        {
            // The source is not linked to the track, and a new VideoTrack starts with Enabled
            // false, whereas the engine's new tracks start enabled.
            return new VideoTrack(id);
        }

        public class Options : Java.Lang.Object
        {
        }
    }

    public class EglBase : Java.Lang.Object
    {
        EglBase()
        {
        }

        public IContext EglBaseContext { get; } = new EglContext();

        public static EglBase Create()
        {
            return new EglBase();
        }

        public interface IContext : Android.Runtime.IJavaObject
        {
        }

        sealed class EglContext : Java.Lang.Object, IContext
        {
        }
    }

    public class MediaStream : Java.Lang.Object
    {
        readonly List<VideoTrack> videoTracks = new List<VideoTrack>();

        internal MediaStream(string label)
        {
            Label = label;
        }

        internal string Label { get; }

        internal IList<VideoTrack> VideoTracks
        {
            get { return videoTracks; }
        }

        public bool AddTrack(VideoTrack track)
        {
            videoTracks.Add(track);
            return true;
        }

        public bool RemoveTrack(VideoTrack track)
        {
            return videoTracks.Remove(track);
        }
    }

    public class VideoSource : Java.Lang.Object
    {
        internal VideoSource()
        {
        }
    }

    public class VideoTrack : Java.Lang.Object
    {
        internal VideoTrack(string id)
        {
            Id = id;
        }

        internal string Id { get; }

        public bool Enabled { get; private set; }

        public bool SetEnabled(bool enable)
        {
            Enabled = enable;
            return true;
        }
    }

    public interface IVideoCapturer : Android.Runtime.IJavaObject, IDisposable
    {
        void StartCapture(int width, int height, int framerate);

        void StopCapture();
    }

    public class ScreenCapturerAndroid : Java.Lang.Object, IVideoCapturer
    {
        public ScreenCapturerAndroid(Intent mediaProjectionPermissionResultData, MediaProjection.Callback mediaProjectionCallback)
        {
        }

        /// <summary>
        /// No frames are produced, whereas the library's StartCapture begins screen capture through
        /// MediaProjection.
        /// </summary>
        public void StartCapture(int width, int height, int framerate)
        {
        }

        public void StopCapture()
        {
        }
    }
}
