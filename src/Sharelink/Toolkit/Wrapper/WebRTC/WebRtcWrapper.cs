/*
 * Runs one screen-share attempt over a WebRTC client and a websocket. StartShareScreen connects
 * the client, starts a one-shot timer, sends a join message and then awaits a reset event.
 * Websocket messages are handled in sequence: the join reply sets the share ID and audio port and
 * triggers an offer, ICE candidates and SDP answers for that stream go to the client, and a
 * remote-source-acquired reply marks sharing as started. A join error, the timer elapsing or
 * success releases the awaiting call through SetAndNullAre. Unsubscribe stops the timer and
 * detaches the websocket and session handlers when an attempt ends or the socket closes.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.Utility;
using Sharelink.Data.Abstractions.Websocket;
using Message = Sharelink.Data.Abstractions.Websocket.MessageCenter.Message;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin.Abstractions.WebRTC;
using Sharelink.Plugin.Utility;
using Sharelink.Plugin.WebRTC;

namespace Sharelink.Toolkit.Wrapper.WebRTC
{
    public class WebRtcWrapper : IWebRtcWrapper, IDisposable
    {
        /// <summary>
        /// Created in the constructor; its Send delegate routes JSON through Websocket.
        /// </summary>
        IWebrtcClient Client;
        IWebSocketWrapper Websocket;
        /// <summary>
        /// Timeout bounds in milliseconds; StartShareScreen replaces anything outside 5000..65000
        /// with the 7000 default.
        /// </summary>
        private const int SHARETIMEOUT_MAX = 65000;
        private const int SHARETIMEOUT_MIN = 5000;
        private const int SHARETIMEOUT_DEF = 7000;
        /// <summary>
        /// StartTimer creates, subscribes and starts a timer only while this is null.
        /// </summary>
        protected IAdvancedTimer Timer;
        /// <summary>
        /// Set by Websocket_Error to whether the error reply belongs to a join message.
        /// </summary>
        protected bool JoinFailed;
        /// <summary>
        /// StartShareScreen awaits this handle; SetAndNullAre releases and clears it, so null after
        /// the join send means the attempt already ended.
        /// </summary>
        protected AsyncAutoResetEvent ScreenShareTimeoutWaitHandle { get; set; }


        private event EventHandler<SharingStatus> _sharingStatusChanged;
        public event EventHandler<SharingStatus> SharingStatusChanged
        {
            add
            {
                _sharingStatusChanged += value;
            }
            remove
            {
                _sharingStatusChanged -= value;
            }
        }
        /// <summary>
        /// The sender argument is ignored; handlers always receive this instance as sender.
        /// </summary>
        protected virtual void OnSharingStatusChanged(object sender, SharingStatus e)
        {
            _sharingStatusChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Set on each StartShareScreen call and read when StartTimer starts the timer.
        /// </summary>
        protected int ShareTimeoutInMilliseconds = SHARETIMEOUT_DEF;

        public WebRtcWrapper(IWebSocketWrapper webSocket)
        {
            Client = CrossWebRTC.CreateInstance();
            Client.SID = 0; // if we try to create stream for exist user (SID) it rises exception, so just assign default value
            Websocket = webSocket;
            Client.ConnectionID = webSocket.ConnectionID;
            // After Dispose clears Websocket, this delegate returns null instead of sending.
            Client.Send = (string json) =>
            {
                return Websocket?.Send(json);
            };
            Subscribe();
        }
        /// <summary>
        /// Share ID given by server in reponse to send "join" message
        /// </summary>
        public int SID { get; private set; }
        /// <summary>
        /// Port ID given by server in reponse to send "join" message
        /// </summary>
        public int AudioPortId { get; private set; }

        /// <summary>
        /// Handlers are removed before they are added, so a repeated call does not attach them
        /// twice.
        /// </summary>
        private void Subscribe()
        {
            if (Websocket != null)
            {
                Unsubscribe();
            }
            if (Locator.Current.SessionParent != null)
            {
                Locator.Current.SessionParent.StreamChanged += SessionParent_StreamChanged;
            }
            Websocket.MessageReceived += Websocket_MessageReceived;
            Websocket.Error += Websocket_Error;
            Websocket.Closed += Websocket_Closed;
        }

        /// <summary>
        /// A removed session stream with this share ID, while the timer is still running, ends the
        /// pending attempt as failed.
        /// </summary>
        private void SessionParent_StreamChanged(object sender, IStreamChangedEventArgs e)
        {
            if (e.Stream.Id == SID && e.Status == StreamChangedStatus.Remove)
            {
                if (Timer?.Enabled == true)
                {
                    StopTimer();
                    OnSharingStatusChanged(this, SharingStatus.Failed);
                }
            }
        }

        private void Websocket_Error(object sender, IErrorEventArgs e)
        {
            // Errored while sharing;
            IMessageEventArgs receivedError = e.MessageArgs;
            if (receivedError != null)
            {
                JoinFailed = receivedError.HasError == true && receivedError.MessageType == MessageType.join;
            }

        }

        private void Websocket_Closed(object sender, EventArgs e)
        {
            Unsubscribe();
            Client.Disconnect();
            IsSharing = false;
        }

        /// <summary>
        /// Messages are sorted by substring match in this order, so any message whose text contains
        /// "join" is handled as the join reply.
        /// </summary>
        private void Websocket_MessageReceived(object sender, IMessageEventArgs e)
        {
            string json = e.ParsedJson;
            if (json.IndexOf("join") >= 0)
            {
                // If "id" does not parse, TryParse still sets id to 0, not -1.
                int id = -1;

                MessageEventArgs messageArgs = new MessageEventArgs(json, Websocket.ConnectionID);
                // A join error releases the waiter, so StartShareScreen returns IsSharing, which
                // is false at that point.
                if (messageArgs.HasError)
                {
                    SetAndNullAre();
                    OnSharingStatusChanged(this, SharingStatus.Failed);
                    Unsubscribe();
                    CrossUtility.Current.DebugLogger.Error("Error RECEIVED: " + json);
                    return;
                }
                int.TryParse(messageArgs.GetValue<string>("id"), out id);
                Client.SID = id;
                SID = id;
                // The audio port comes from the nested "value" object's "audio_port_id" and is
                // later used by SetMuteAudio.
                JObject jObject = JObject.Parse(json);
                if(jObject == null)
                {
                    throw new InvalidOperationException("Cannot get Value from JToken");
                }
                JToken jValue;
                if (jObject.TryGetValue("value", out jValue))
                {
                    AudioPortId = jValue.Value<int>("audio_port_id");
                }
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "RECEIVED: " + json);
                // The offer is created only after SID is known, so the stream-path checks below
                // can match replies to it.
                Client.CreateOffer();
                return;
            }

            if (json.IndexOf("ice_candidate") >= 0)
            {
                // Only candidates for this stream are accepted; with SID 12 the text must contain
                // "/_webrtc/streams/12/mlapp_ice_candidate/".
                if (json.IndexOf("/_webrtc/streams/" + Client.SID + "/mlapp_ice_candidate/") >= 0)
                {
                    Client.AddIceCandidate(json);
                    CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "AddIceCandidate " + Client.SID);
                    return;
                }
            }
            if (json.IndexOf("sdp_answer") >= 0)
            {
                if (json.IndexOf("/_webrtc/streams/" + Client.SID + "/mlapp_sdp_answer/") >= 0)
                {
                    Client.AddSdpAnswer(json);
                    CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "AddSdpAnswer " + Client.SID);
                    return;
                }
            }
            // Success stops the timer and releases the waiter. Only MessageReceived is detached,
            // so the Error, Closed and StreamChanged handlers stay attached.
            if (json.IndexOf(Message.ReplyTo.RemoteSourceAcquired(Client?.SID ?? 0)) >= 0)
            {
                // Sharing Successful;
                IsSharing = true;
                StopTimer();
                SetAndNullAre();
                OnSharingStatusChanged(this, SharingStatus.Started);
                Websocket.MessageReceived -= Websocket_MessageReceived;
            }

        }

        /// <summary>
        /// Set wakes the awaiting StartShareScreen. Clearing the handle tells it that a handler has
        /// already ended the attempt.
        /// </summary>
        protected void SetAndNullAre()
        {
            if (ScreenShareTimeoutWaitHandle != null)
            {
                ScreenShareTimeoutWaitHandle.Set();
            }
            if (ScreenShareTimeoutWaitHandle != null)
            {
                ScreenShareTimeoutWaitHandle = null;
            }
        }

        /// <summary>
        /// On timeout the stream is deleted on the server for the current SID, Stopping and Stopped
        /// are raised, and the waiter is released, so StartShareScreen returns false.
        /// </summary>
        private void OnShareTimerElapsed(object sender, ElapsedTimeEventArgs e)
        {
            IsSharing = false;
            Unsubscribe();
            Client?.Send(Message.DeleteStream(Client.ConnectionID, Client.SID));
            OnSharingStatusChanged(this, SharingStatus.Stopping);
            OnSharingStatusChanged(this, SharingStatus.Stopped);
            SetAndNullAre();
        }
        private bool _isSharing;
        public bool IsSharing
        {
            get
            {
                return _isSharing;
            }
            private set
            {
                _isSharing = value;
            }
        }

        /// <summary>
        /// The handler is detached and the timer stopped, but the instance is kept, so StartTimer
        /// will not replace it.
        /// </summary>
        private void StopTimer()
        {
            if (Timer != null)
            {
                Timer.Elapsed -= OnShareTimerElapsed;
                Timer.Stop();
            }
        }

        private void StartTimer()
        {
            if (Timer == null)
            {
                Timer = CrossUtility.Current.CreateTimerInstance();
                Timer.Elapsed += OnShareTimerElapsed;
                Timer.Start(ShareTimeoutInMilliseconds, false);
            }
        }
        private void Unsubscribe()
        {
            StopTimer();
            if (Locator.Current.SessionParent != null)
            {
                Locator.Current.SessionParent.StreamChanged -= SessionParent_StreamChanged;
            }
            if (Websocket != null)
            {
                Websocket.MessageReceived -= Websocket_MessageReceived;
                Websocket.Closed -= Websocket_Closed;
                Websocket.Error -= Websocket_Error;
            }
        }

        /// <summary>
        /// Starts the share screen.
        /// </summary>
        /// <returns>true, if sharing was successful, else false</returns>
        /// <param name="streamType">Stream type</param>
        /// <param name="windowHandle">Window to be shared handle</param>
        /// <param name="shareTimeout">Share timeout.</param>
        public async Task<bool> StartShareScreen(StreamType? streamType = null, IntPtr? windowHandle = null, int shareTimeout = SHARETIMEOUT_DEF)
        {
            // For example, a 3000 ms or 70000 ms timeout becomes 7000 ms.
            if (shareTimeout < SHARETIMEOUT_MIN || shareTimeout > SHARETIMEOUT_MAX)
            {
                shareTimeout = SHARETIMEOUT_DEF;
            }
            ShareTimeoutInMilliseconds = shareTimeout;

            OnSharingStatusChanged(this, SharingStatus.Starting);
            try
            {
                // Item1 reports whether the connection succeeded; Item2 carries the permission
                // result used when it did not.
                var result = await Client.Connect(streamType, windowHandle);
                if (result.Item1 == true)
                {
                    // The timer and wait handle are set up before the join is sent, because the
                    // reply can arrive and be handled while Send is still running.
                    StartTimer();
                    ScreenShareTimeoutWaitHandle = new AsyncAutoResetEvent();
                    String joinRequest = Message.Join(Websocket.ConnectionID);
                    await Websocket.Send(joinRequest);
                    // Null here means a handler finished the attempt during the send.
                    if (ScreenShareTimeoutWaitHandle == null)
                    {
                        OnSharingStatusChanged(this, SharingStatus.Failed);
                        Unsubscribe();
                        return false;
                    }
                    else
                    {
                        // Resumes after success, a join error or a timeout, and returns the state
                        // those paths left.
                        await ScreenShareTimeoutWaitHandle.WaitAsync();
                        return this.IsSharing;
                    }
                }
                else
                {
                    Unsubscribe();
                    // A denied permission is reported as Prohibited; any other connect failure is
                    // reported as Failed.
                    if(result.Item2 == WebRtcPermissionResult.Denied)
                    {
                        OnSharingStatusChanged(this, SharingStatus.Prohibited);
                        SetAndNullAre();
                    }
                    else
                    {
                        OnSharingStatusChanged(this, SharingStatus.Failed);
                    }

                }
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Error(ex);
                this.IsSharing = false;
                OnSharingStatusChanged(this, SharingStatus.Failed);
            }


            // Reached after a failed connect or an exception and returns the current IsSharing
            // value.
            return this.IsSharing;
        }

        public async Task StopShareScreen()
        {
            try
            {
                // Stopped is raised before the handlers are removed and the client is
                // disconnected.
                OnSharingStatusChanged(this, SharingStatus.Stopped);
                Unsubscribe();
                await Client?.Disconnect();
                this.IsSharing = false;
            }
            catch (Exception exc)
            {
                CrossUtility.Current.DebugLogger.Error(exc);
            }
        }

        public void SetMuteAudio(bool state)
        {
            // Uses the AudioPortId from the latest join reply, which is 0 before any join.
            Client.Send(Message.SetMuteState(AudioPortId, state).ToString());
        }

        #region IDisposable Support
        /// <summary>
        /// Unsubscribes first so no handler runs on the disposed client, then clears both
        /// references, which also turns the client's Send delegate into a no-op.
        /// </summary>
        public void Dispose()
        {
            Unsubscribe();
            Client?.Dispose();
            Client = null;
            Websocket = null;
            GC.Collect();
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
