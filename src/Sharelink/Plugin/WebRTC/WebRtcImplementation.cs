/*
 * Streams the device screen to a remote peer over WebRTC and sends its signaling text through the
 * Send delegate. Connect first asks the user for screen capture permission. It launches the system
 * intent and waits until a messaging callback stores the activity result and releases an async
 * reset event. It then builds the constraints, an EGL context, a factory, a peer connection and a
 * local stream holding one screen video track. CreateOffer starts the offer, and its success
 * handler rewrites the video bandwidth line, applies the offer locally and sends it, while
 * AddSdpAnswer and AddIceCandidate feed the remote side back in. Most failures call Dispose, which
 * stops capture and releases the native objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.App;
using Android.Media.Projection;
using Android.Runtime;
using Android.Util;
using Org.Webrtc;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Message = Sharelink.Data.Abstractions.Websocket.MessageCenter.Message;
using Sharelink.Plugin.Utility;
using Sharelink.Plugin.Abstractions.WebRTC;
using Lanterex.Platform.Messaging;

namespace Sharelink.Plugin.WebRTC
{


    public class WebRtcImplementation : Java.Lang.Object, PeerConnection.IObserver, ISdpObserver, IWebrtcClient
    {
        #region Private Properties

        /// <summary>
        /// Peer connection constraints. InitializeMediaconstraints adds the DTLS-SRTP key agreement
        /// option to them, and Connect passes them to CreatePeerConnection.
        /// </summary>
        MediaConstraints dtls = new MediaConstraints();
        /// <summary>
        /// Offer constraints passed to CreateOffer. They are filled so that the offer does not ask
        /// to receive remote audio or video.
        /// </summary>
        MediaConstraints sdp = new MediaConstraints();
        /// <summary>
        /// ICE servers filled by InitializeMediaconstraints and handed to CreatePeerConnection.
        /// </summary>
        List<PeerConnection.IceServer> iceServers = new System.Collections.Generic.List<PeerConnection.IceServer>();

        /// <summary>
        /// Id given to the local screen video track in createVideoTrack.
        /// </summary>
        const String VIDEO_TRACK_ID = "ARDAMSv0";
        const String AUDIO_TRACK_ID = "ARDAMSa0";
        /// <summary>
        /// Media type matched against SDP m= lines when the bitrate is set.
        /// </summary>
        const String VIDEO_TRACK_TYPE = "video";
        const String VIDEO_CODEC_VP8 = "VP8";
        const String AUDIO_CODEC_OPUS = "opus";
        const string TAG = "EvraTecWebSocket";

        /// <summary>
        /// Capture size used in place of the display size when the display height exceeds 1980
        /// pixels. The frame rate is used in both cases.
        /// </summary>
        int videoWidth = 1920;
        int videoHeight = 1080;
        int videoFps = 30;

        #endregion

        Activity    mainActivity;
        MediaProjectionManager mProjectionManager;

        /// <summary>
        /// Identifies the signaling connection. Disconnect deletes this connection when no stream
        /// id is set.
        /// </summary>
        public int ConnectionID { get; set; }

        /// <summary>
        /// Stream id attached to outgoing SDP and candidate messages. Zero makes Disconnect delete
        /// the whole connection instead of the stream.
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// Delegate for outgoing signaling text. It must be set before an offer, a candidate or a
        /// disconnect is sent, because those paths call it directly.
        /// </summary>
        public Func<String, Task> Send { get; set; }

        PeerConnectionFactory.Options options;
        PeerConnectionFactory factory;
        PeerConnection peerConnection;
        VideoSource videoSource;
        MediaStream mediaStream;
        VideoTrack localVideoTrack;
        IVideoCapturer videoCapturer;
        /// <summary>
        /// Released by the messaging callback when the screen capture result arrives.
        /// RequestScreenCapturePermission replaces it with a new event before each request.
        /// </summary>
        protected AsyncAutoResetEvent AsyncResetEvent;
        EglBase rootEglBase;
        /// <summary>
        /// Static, so the global WebRTC initialization runs once per process rather than once per
        /// instance, and the flag is set only after that initialization succeeds.
        /// </summary>
        static bool IsPeerConnectFactory;

           
        public const string DTLS_SRTP_KEY_AGREEMENT_CONSTRAINT = "DtlsSrtpKeyAgreement";

        /// <summary>
        /// Latest screen capture activity result as received from messaging: the data intent, the
        /// result code and the request code.
        /// </summary>
        Tuple<Intent, Android.App.Result, int> activitypermresult;

        public WebRtcImplementation()
        {

            // Captured at construction. RequestScreenCapturePermission launches the permission
            // intent from this activity.
            mainActivity = global::Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

            // Receives activity results published over messaging. Only request code 1, the code
            // used by RequestScreenCapturePermission, is stored, and storing it releases the
            // waiting permission request.
            CrossMessaging.Current.Register<Tuple<Intent, Android.App.Result, int>>(this, x =>
                {
                    if (x.Item3 == 1)
                    {
                        activitypermresult = x;
                        AsyncResetEvent.Set();
                    }

                });
          
        }
        /// <summary>
        /// Releases the capturer, the connection, the stream, the factory and the projection
        /// manager in that order, and logs any failure instead of throwing it. The finally block
        /// clears the references and unregisters from messaging, so later null checks in this class
        /// skip the released objects. Connect and the error handlers call this.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (videoCapturer != null)
                {
                    videoCapturer.StopCapture();
                    videoCapturer.Dispose();
                }
                if (peerConnection != null)
                {
                    // The stream is detached from the connection before the connection is
                    // released. The stream itself is disposed in the next block.
                    peerConnection.RemoveStream(mediaStream);
                    peerConnection.Dispose();
                    options = null;
                }
                if (mediaStream != null && localVideoTrack != null)
                {
                    
                    mediaStream.RemoveTrack(localVideoTrack);
                    mediaStream.Dispose();
                }
                if (factory != null)
                {
                    factory.Dispose();
                }
                if (mProjectionManager != null)
                {
                    mProjectionManager.Dispose();
                }
            }
            catch(Exception e)
            {
                CrossUtility.Current.DebugLogger.Error(e);
            }
            finally
            {
                videoCapturer = null;
                mediaStream = null;
                peerConnection = null;
                factory = null;
                mProjectionManager = null;
                CrossMessaging.Current.Unregister<ActivityPermissionResult>(this);
                activitypermresult = null;
                CrossMessaging.Current.Unregister(this);
                mainActivity = null;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Starts offer creation with the offer constraints. The result arrives asynchronously in
        /// OnCreateSuccess or OnCreateFailure on this object. Nothing happens if Connect has not
        /// built a peer connection.
        /// </summary>
        public async void CreateOffer()
        {

            if (peerConnection != null)
            {
                peerConnection.CreateOffer(this, sdp);

            }
            await Task.Delay(1);
        }
        /// <summary>
        /// Returns false with the reason when permission is refused. A failure while building the
        /// factory, connection, stream or track disposes the instance and returns false.
        /// </summary>
        public async Task<Tuple<bool, WebRtcPermissionResult>> Connect(StreamType? streamType = null, IntPtr? windowHandle = null)
        {
            // Waits until the user answers the system screen capture prompt.
            var result = await RequestScreenCapturePermission();

            // Any result other than Ok disposes the instance before the code is mapped. Canceled
            // and FirstUser map to matching reasons, and any other code is reported as Cancled.
            if (result != Result.Ok)
            {
                Dispose();

                switch (result)
                {
                    case Result.Ok: return new Tuple<bool, WebRtcPermissionResult>(false, WebRtcPermissionResult.None);
                    case Result.Canceled: return new Tuple<bool, WebRtcPermissionResult>(false, WebRtcPermissionResult.Cancled);
                    case Result.FirstUser: return new Tuple<bool, WebRtcPermissionResult>(false, WebRtcPermissionResult.FirstUser);
                }

                return new Tuple<bool, WebRtcPermissionResult>(false, WebRtcPermissionResult.Cancled);
            }

            // The permission intent from the stored activity result lets the capturer start a
            // media projection. Its stop callback does nothing.
            videoCapturer = new ScreenCapturerAndroid(activitypermresult.Item1, new MediaProjectionStopCallback());

            try
            {
                InitializeMediaconstraints();

                // The shared EGL context is later given to the factory for hardware video encoding
                // and decoding.
                rootEglBase = EglBase.Create();
            }
            catch (Exception e)
            {

                System.Console.WriteLine(" InitializeMediaconstraints Error" + e.Message);
                CrossUtility.Current.DebugLogger.Error(e.Message);
                Dispose();
                return new Tuple<bool, WebRtcPermissionResult>(false, WebRtcPermissionResult.None);
            }

            // Global initialization is attempted until it first succeeds. A failure leaves the
            // flag false, so the next Connect tries it again.
            if (!IsPeerConnectFactory)
            {

                try
                {
                    IntializePeerConnectionFactory();
                    IsPeerConnectFactory = true;
                }

                catch (Exception e)
                {
                    Dispose();
                    System.Console.WriteLine(" Error with Libjingle" + e.Message);
                    CrossUtility.Current.DebugLogger.Error(e.Message);
                    return new Tuple<bool, WebRtcPermissionResult>(false, WebRtcPermissionResult.None);
                }
            }

            try
            {

                factory = new PeerConnectionFactory(options);

                factory.SetVideoHwAccelerationOptions(rootEglBase.EglBaseContext, rootEglBase.EglBaseContext);

                // This object observes the connection, so ICE and signaling events arrive in the
                // observer methods below.
                peerConnection = factory.CreatePeerConnection(iceServers, dtls, this);

                mediaStream = factory.CreateLocalMediaStream("EVRATEC");

                // createVideoTrack also starts capture, so frames begin flowing before the stream
                // is attached to the connection.
                mediaStream.AddTrack(createVideoTrack(videoCapturer));

                peerConnection.AddStream(mediaStream);
            }
            catch (Exception e)
            {

                Dispose();

                System.Console.WriteLine(" AddStream Error" + e.Message);
                CrossUtility.Current.DebugLogger.Error(e.Message);
                return new Tuple<bool, WebRtcPermissionResult>(false, WebRtcPermissionResult.None);
            }


            // Success means only that the local stream is attached. Negotiation begins when
            // CreateOffer is called.
            return new Tuple<bool, WebRtcPermissionResult>(true, WebRtcPermissionResult.None);
        }
        void IntializePeerConnectionFactory()
        {

            PeerConnectionFactory.InitializeInternalTracer();
            PeerConnectionFactory.InitializeFieldTrials("");
            // Initializes the Android globals with the application context before any factory is
            // created.
            PeerConnectionFactory.InitializeAndroidGlobals(Android.App.Application.Context, true, true, true);
        }
        /// <summary>
        /// Launches the system screen capture intent with request code 1, then waits for the
        /// constructor's messaging callback to store the result and release the event. The returned
        /// code is read from that stored tuple. A fresh event is created for each request, so a
        /// release of an earlier event cannot end this wait.
        /// </summary>
        async Task<Android.App.Result> RequestScreenCapturePermission()
        {

            if (AsyncResetEvent != null)
            { AsyncResetEvent = null; }
            AsyncResetEvent = new AsyncAutoResetEvent();


            // Kept in a field so Dispose can release it.
            mProjectionManager = (MediaProjectionManager)Android.App.Application.Context.GetSystemService(Context.MediaProjectionService);

            mainActivity.StartActivityForResult(mProjectionManager.CreateScreenCaptureIntent(), 1);

            await AsyncResetEvent.WaitAsync();

            return activitypermresult.Item2;
        }
        /// <summary>
        /// Asks the signaling side to delete the stream when SID is set, and otherwise the whole
        /// connection. Local resources are released here only if sending fails.
        /// </summary>
        public async Task Disconnect()
        {
            try
            {
                if (this.SID != 0)
                {
                    var streamMessage = Message.DeleteStream(this.ConnectionID, this.SID);
                    await this.Send(streamMessage);
                    
                }
                else
                {
                    var connMessage = Message.DeleteConnection(this.ConnectionID);
                    await this.Send(connMessage);
                }
                
            }
            catch (Exception e)
            {
                Dispose();
                System.Console.WriteLine(" Error Closing a stream" + e.Message);
                CrossUtility.Current.DebugLogger.Error(e.Message);
            }
        }
        #region Methods

        /// <summary>
        /// Fills the peer connection constraints, the offer constraints and the ICE server list.
        /// Each call appends to them.
        /// </summary>
        void InitializeMediaconstraints()
        {
            dtls.Optional.Add(new MediaConstraints.KeyValuePair(DTLS_SRTP_KEY_AGREEMENT_CONSTRAINT, "true"));

            sdp.Mandatory.Add(new MediaConstraints.KeyValuePair("OfferToReceiveAudio", "false"));
            sdp.Mandatory.Add(new MediaConstraints.KeyValuePair("OfferToReceiveVideo", "false"));

            // STUN servers with empty credentials. No TURN relay is configured.
            iceServers.Add(new PeerConnection.IceServer("stun:stun.l.google.com:19302", "", ""));
            iceServers.Add(new PeerConnection.IceServer("stun:stun.anyfirewall.com:3478", "", ""));
            iceServers.Add(new PeerConnection.IceServer("stun:stun.stunprotocol.org:3478", "", ""));



            var rtcConfig = new PeerConnection.RTCConfiguration(iceServers);
        }
        /// <summary>
        /// Creates the video source from the capturer, starts capture at a size chosen from the
        /// display metrics, and wraps the source in an enabled track. The track is also kept in
        /// localVideoTrack for Dispose. A null capturer returns null before the factory is touched.
        /// </summary>
        VideoTrack createVideoTrack(IVideoCapturer capturer)
        {
            if (capturer == null) { return null; }

            videoSource = factory.CreateVideoSource(capturer);
            DisplayMetrics displayMetrics = new DisplayMetrics();

            Android.Views.IWindowManager windowManager = Android.App.Application.Context.GetSystemService(Android.Content.Context.WindowService).JavaCast<Android.Views.IWindowManager>();

            windowManager.DefaultDisplay.GetMetrics(displayMetrics);
            var deviceHeight = displayMetrics.HeightPixels;
            var deviceWidth = displayMetrics.WidthPixels;

            // Example: a 1080 by 2340 display has a height over 1980, so it captures at 1920 by
            // 1080. A 720 by 1280 display captures at its own 720 by 1280. Width and height follow
            // the current orientation.
            if(deviceHeight > 1980)
            {
                capturer.StartCapture(videoWidth, videoHeight, videoFps);
            }
            else
            {
                capturer.StartCapture(deviceWidth, deviceHeight, videoFps);
            }

            

            localVideoTrack = factory.CreateVideoTrack(VIDEO_TRACK_ID, videoSource);
            localVideoTrack.SetEnabled(true);

            return localVideoTrack;
        }
        /// <summary>
        /// Caps video bandwidth at 2900 kbps in the given SDP. Both the local offer and the remote
        /// answer pass through here.
        /// </summary>
        string setMediaBitrates(string sdp)
        {

            return setMediaBitrate(sdp, VIDEO_TRACK_TYPE, 2900);
        }
        /// <summary>
        /// Finds the first line that starts with m= plus the media type and skips the i= and c=
        /// lines after it. If the line reached there starts with b, it is overwritten with
        /// b=AS:bitrate; otherwise that line is inserted before it. With no matching m line the SDP
        /// is returned unchanged. Lines are split and joined on newline only, so any carriage
        /// returns stay at the ends of their lines.
        /// </summary>
        string setMediaBitrate(String sdp, String media, int bitrate)
        {
            string[] lines = sdp.Split('\n');
            int lineIndex = -1;

            for (int i = 0; i < lines.Length; i++)
            {
                // An IndexOf result of zero means the line starts with the prefix.
                if (lines[i].IndexOf("m=" + media) == 0)
                {
                    lineIndex = i;
                    break;
                }
            }

            if (lineIndex == -1)
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, "Could not find the m line for " + media);
                return sdp;
            }

            CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, $"Found the m line for {media} at line {lineIndex}");

            // Pass the m line
            lineIndex++;

            // Skip i and c lines
            while (lines[lineIndex].IndexOf("i=") == 0 || lines[lineIndex].IndexOf("c=") == 0)
            {
                lineIndex++;
            }

            // If we're on a b line, replace it
            if (lines[lineIndex].IndexOf("b") == 0)
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, $"Replaced b line at line{lineIndex} ");
                // The replaced line keeps its position, and the value of the old b line is
                // discarded.
                lines[lineIndex] = "b=AS:" + bitrate;
                return string.Join("\n", lines);
            }

            // Add a new b line
            CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, $"Adding new b line before line{lineIndex} ");

            var lineList = lines.ToList();

            lineList.Insert(lineIndex, "b=AS:" + bitrate);

            return string.Join("\n", lineList);
        }

        #endregion

        #region Peer Connection observer methods

        public void OnAddStream(MediaStream p0)
        {
        }

        public void OnDataChannel(DataChannel p0)
        {

        }

        /// <summary>
        /// Each gathered local candidate is sent as a signaling message tagged with the stream id.
        /// </summary>
        public void OnIceCandidate(IceCandidate ice)
        {
            if (ice != null)
            {
                Console.WriteLine($"Send Ice Candidates:{ice} ");

                var candidateMessage = Message.LocalCandidate(ice.SdpMLineIndex, ice.SdpMid, ice.Sdp, SID);

                Send(candidateMessage);
            }
        }

        /// <summary>
        /// Candidates that the engine reports as removed are also removed from the peer connection,
        /// if it still exists.
        /// </summary>
        public void OnIceCandidatesRemoved(IceCandidate[] p0)
        {
            if (peerConnection != null)
            {
                peerConnection.RemoveIceCandidates(p0);
            }
        }

        /// <summary>
        /// Only logs the state. No state change here triggers cleanup or reconnection.
        /// </summary>
        public void OnIceConnectionChange(PeerConnection.IceConnectionState newState)
        {
            if (newState == PeerConnection.IceConnectionState.Connected)
            {
                Console.WriteLine("OnIceConnectionChange: Connected");
            }
            else if (newState == PeerConnection.IceConnectionState.Disconnected)
            {
                Console.WriteLine("OnIceConnectionChange:DisConnected");

            }
            else if (newState == PeerConnection.IceConnectionState.Failed)
            {
                Console.WriteLine("OnIceConnectionChange: Failed");
 

            }
            else if (newState == PeerConnection.IceConnectionState.Checking)
            {
                Console.WriteLine("OnIceConnectionChange: Checking");

            }
            else if (newState == PeerConnection.IceConnectionState.Closed)
            {
                Console.WriteLine("OnIceConnectionChange: Closed");

            }
            else if (newState == PeerConnection.IceConnectionState.Completed)
            {
                Console.WriteLine("OnIceConnectionChange: Completed");
            }

        }
        public void OnIceConnectionReceivingChange(bool p0)
        {
            Console.WriteLine("OnIceConnectionReceivingChange:" + p0);
        }

        public void OnIceGatheringChange(PeerConnection.IceGatheringState p0)
        {
            Console.WriteLine("IceGatheringState:" + p0);
        }
        public void OnAddTrack(RtpReceiver p0, MediaStream[] p1)
        {
        }
        public void OnRemoveStream(MediaStream p0)
        {
            Console.WriteLine("OnRemoveStream:");
        }

        public void OnRenegotiationNeeded()
        {
            Console.WriteLine("OnRenegotiationNeeded:");
        }
        public void OnSignalingChange(PeerConnection.SignalingState p0)
        {
            Console.WriteLine("OnSignalingChange:");
        }
        #endregion
        #region  Create SDP Observer methods
        /// <summary>
        /// Offer creation failed, so the instance is disposed and then the reason is logged.
        /// </summary>
        public void OnCreateFailure(string p0)
        {
            Dispose();
            Console.WriteLine("OnCreateFailure:" + p0);
            CrossUtility.Current.DebugLogger.Error(p0);
        }
        /// <summary>
        /// Rewrites the offer's bandwidth line before the offer is both applied locally and sent,
        /// so the local description and the signaled SDP carry the same limit. A failure along the
        /// way disposes the instance.
        /// </summary>
        public void OnCreateSuccess(SessionDescription sdp)
        {
            try
            {
                try
                {
                    if (sdp != null)
                    {
                        var result = setMediaBitrates(sdp.Description);
                        System.Console.WriteLine("LocalDescription : " + sdp.Description);
                        System.Console.WriteLine("Res : " + result);
                        sdp.Description = result;
                        // The message is built from the rewritten description before
                        // SetLocalDescription is called.
                        var offerMessage = Message.Sdp(sdp.Description, SID);
                        peerConnection.SetLocalDescription(this, sdp);
                        System.Console.WriteLine("New LocalDescription : " + peerConnection.LocalDescription.Description);
                        Send(offerMessage);
                    }
                }
                catch(Exception)
                {
                    Dispose();
                    System.Console.WriteLine("OnCreateSuccessFailure:");
                    CrossUtility.Current.DebugLogger.Error("OnCreateSuccessFailure");
                }
            }
            catch(global::Java.Lang.Exception e)
            {
                System.Console.WriteLine("OncreateSuccess failure : " + e.Message);
            }
        }
        /// <summary>
        /// Setting a local or remote description failed, so the instance is disposed.
        /// </summary>
        public void OnSetFailure(string p0)
        {
            Dispose();
            CrossUtility.Current.DebugLogger.Error("Failure with SDP" + p0);
        }
        public void OnSetSuccess()
        {
            CrossUtility.Current.DebugLogger.Error("Success with SDP");
        }
        #endregion
        #region  Methods used for Signaling
        /// <summary>
        /// Parses a remote candidate from JSON whose value object holds sdpMLineIndex, candidate
        /// and sdpMid, then adds it to the connection. If sdpMLineIndex is missing, .Value throws.
        /// That throw, a parse failure or a null connection all dispose the instance.
        /// </summary>
        public void AddIceCandidate(string json)
        {
            try
            {
                Console.WriteLine("Offer Accepted");
                Newtonsoft.Json.Linq.JToken data = Newtonsoft.Json.Linq.JObject.Parse(json);
                int? sdpmlinindex = (data.SelectToken("value").SelectToken("sdpMLineIndex") as Newtonsoft.Json.Linq.JValue)?.ToObject<int?>();

                string candidate = ((data.SelectToken("value").SelectToken("candidate") as Newtonsoft.Json.Linq.JValue)?.ToString());
                string sdpMid = ((data.SelectToken("value").SelectToken("sdpMid") as Newtonsoft.Json.Linq.JValue)?.ToString());
                var iceCandidate = new IceCandidate(sdpMid, sdpmlinindex.Value, candidate);
                peerConnection.AddIceCandidate(new IceCandidate(sdpMid, sdpmlinindex.Value, candidate));

            }
            catch(Exception)
            {
                Dispose();
                CrossUtility.Current.DebugLogger.Error("AddIceCandidate Error" + json);
            }
        }
        /// <summary>
        /// Reads value.sdp from the JSON, applies the same video bandwidth cap, and sets the result
        /// as the remote answer. The outcome arrives in OnSetSuccess or OnSetFailure. No exception
        /// is caught here, so exceptions propagate to the caller.
        /// </summary>
        public void AddSdpAnswer(string json)
        {
           
                Console.WriteLine("Answer Received");
                Newtonsoft.Json.Linq.JObject data = Newtonsoft.Json.Linq.JObject.Parse(json);
                // Built only for the log line below.
                var answerObject = new Newtonsoft.Json.Linq.JObject
            {

                { "sdpMessage", (((data as Newtonsoft.Json.Linq.JToken).SelectToken("value.sdp") as Newtonsoft.Json.Linq.JValue)?.ToObject<string>())},
                { "isOffer",  false }
            };
            Console.WriteLine("SDP_Answer"+ answerObject);
                SessionDescription answersdp = new SessionDescription(SessionDescription.Type.Answer, (((data as Newtonsoft.Json.Linq.JToken).SelectToken("value.sdp") as Newtonsoft.Json.Linq.JValue)?.ToObject<string>()));
                answersdp.Description = setMediaBitrates(answersdp.Description);
                peerConnection.SetRemoteDescription(this, answersdp);

                Console.WriteLine("SDP_Answer : " + answersdp.Description);
         
        }
        #endregion
    }
}
