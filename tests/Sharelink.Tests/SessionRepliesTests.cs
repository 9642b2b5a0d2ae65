using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Toolkit.Wrapper;
using Sharelink.Toolkit.Wrapper.WebSocket;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Sharelink.Tests.ConnectJobsTests;
using static Sharelink.Tests.DiscoveryJobsTests;
using static Sharelink.Tests.SessionJobsTests;

namespace Sharelink.Tests
{
    /// <summary>
    /// The device's session replies reaching their handlers under the names that the parser gives,
    /// and stopping one item from the View tab. The parser itself stops at the hidden uri table, so
    /// a reply is raised here already classified, as WebSocketWrapperBase raises it once
    /// MessageEventArgs has read it.
    /// </summary>
    [Collection("Forms host")]
    public class SessionRepliesTests
    {
        /// <summary>
        /// The session's socket; Reply raises a device reply of the given class on it.
        /// </summary>
        internal class SessionSocket : WebSocketWrapper
        {
            public void Reply(MessageType type, string json, bool settle = true)
            {
                var reply = (MessageEventArgs)RuntimeHelpers.GetUninitializedObject(typeof(MessageEventArgs));
                var parsed = JObject.Parse(json);
                typeof(MessageEventArgs).GetProperty(nameof(reply.MessageType)).SetValue(reply, type);
                typeof(MessageEventArgs).GetProperty(nameof(reply.ParsedJobject)).SetValue(reply, parsed);
                typeof(MessageEventArgs).GetProperty(nameof(reply.ParsedJson)).SetValue(reply, parsed.ToString());
                OnMessageReceived(this, reply);
                if (settle)
                    Settle();
            }
        }

        /// <summary>
        /// A new session with the connect service's device, as SharelinkApp starts it with the
        /// connected socket.
        /// </summary>
        static async Task<SessionSocket> Session(Func<IDiscoveredDeviceViewModel, object> make = null)
        {
            var socket = new SessionSocket();
            await SessionPage(make ?? (d => d), socket);
            Locator.Current.SessionParent.Dispose();
            Locator.Current.SessionParent.Initialize(socket);
            return socket;
        }

        const string Connections = "{'uri':'/ml/connections','value':[" +
            "{'id':7,'type':'ml_app','approved':true,'profile':{'user_name':'Ann'}}," +
            "{'id':8,'type':'ml_app','approved':false,'profile':{'user_name':'Bob'}}]}";

        [Fact]
        public async Task The_connected_list_fills_when_the_session_details_arrive_and_takes_a_participant_once_approved_who_leaves_the_pending_list()
        {
            var socket = await Session();
            ConnectedParticipantListViewModel list = null;
            TestPlatformServices.OnMainThread(() => list = new ConnectedParticipantListViewModel());
            Assert.Empty(list.ConnectedParticipants);

            socket.Reply(MessageType.session_connections_details, Connections);
            Assert.Equal(new[] { "Ann" }, list.ConnectedParticipants.Select(p => p.ParticipantName));
            PendingParticipantListViewModel pending = null;
            TestPlatformServices.OnMainThread(() => pending = new PendingParticipantListViewModel());
            Assert.Equal(new[] { "Bob" }, pending.PendingParticipants.Select(p => p.ParticipantName));

            socket.Reply(MessageType.connection_approved_notification, "{'uri':'/ml/connections/8/approved','value':true}");
            Assert.Equal(new[] { "Ann", "Bob" }, list.ConnectedParticipants.Select(p => p.ParticipantName));
            Assert.Empty(pending.PendingParticipants);

            // Replies that come while the main thread is busy: Cid asks to join, is approved and
            // leaves. Each list takes them in order, so he is in neither once the main thread is free.
            var busy = new System.Threading.ManualResetEventSlim();
            TestPlatformServices.Current.BeginInvokeOnMainThread(() => busy.Wait());
            socket.Reply(MessageType.connection_changed, "{'uri':'/ml/connections/9','value':{'id':9,'type':'ml_app','approved':false,'profile':{'user_name':'Cid'}}}", settle: false);
            socket.Reply(MessageType.connection_approved_notification, "{'uri':'/ml/connections/9/approved','value':true}", settle: false);
            socket.Reply(MessageType.connection_changed, "{'uri':'/ml/connections/9','value':{}}", settle: false);
            busy.Set();
            Settle();
            Assert.Equal(new[] { "Ann", "Bob" }, list.ConnectedParticipants.Select(p => p.ParticipantName));
            Assert.Empty(pending.PendingParticipants);
        }

        [Fact]
        public async Task The_full_screen_state_which_enables_STOP_PRESENTING_the_stream_count_and_a_new_moderator_reach_the_session()
        {
            MediaOptionPageViewModel vm = null;
            var socket = await Session(d => vm = new MediaOptionPageViewModel(d));
            var session = Locator.Current.SessionParent;
            // STOP PRESENTING as the share tab binds it.
            var stop = new Button { BindingContext = vm.TabCollection.OfType<ShareContentTabViewModel>().Single().ShareOptions.OfType<StopPresentingViewModel>().First() };
            stop.SetBinding(Button.IsEnabledProperty, "Parent.IsSharing");
            Assert.False(stop.IsEnabled);
            var fullScreen = new List<bool>();
            var streams = new List<int>();
            session.FullScreenUpdated += (s, on) => fullScreen.Add(on);
            session.GlobalStreamCountUpdated += (s, count) => streams.Add(count);
            socket.Reply(MessageType.session_connections_details, Connections);

            socket.Reply(MessageType.full_screen_hdmi_details, "{'uri':'/hdmi/full_screen','value':true}");
            Assert.True(stop.IsEnabled);
            socket.Reply(MessageType.play_full_screen_hdmi, "{'uri':'/hdmi/full_screen','value':false}");
            Assert.Equal(new[] { true, false }, fullScreen);

            socket.Reply(MessageType.global_streams_count, "{'uri':'/streams/count','value':3}");
            Assert.Equal(new[] { 3 }, streams);

            // Moderators are marked only while the device is moderated.
            var device = Locator.Current.ConnectDeviceService.Device;
            var mode = device.Model.AccessMode;
            try
            {
                socket.Reply(MessageType.connection_changed_to_moderator, "{'uri':'/ml/connections/7/moderator','value':true}");
                Assert.Empty(session.GetConnectedModeratorList());
                device.Model.AccessMode = AccessMode.Moderated.ToString();
                socket.Reply(MessageType.connection_changed_to_moderator, "{'uri':'/ml/connections/7/moderator','value':true}");
                Assert.Equal(new[] { 7 }, session.GetConnectedModeratorList().Select(c => c.Id));
            }
            finally
            {
                device.Model.AccessMode = mode;
            }
        }

        [Fact]
        public async Task STOP_PRESENTING_stops_the_streams_that_the_devices_stream_and_join_replies_gave()
        {
            var socket = new SessionSocket();
            var vm = await SessionPage(d => new MediaOptionPageViewModel(d), socket);
            var shared = vm.ContentSharingManager;
            var stop = vm.TabCollection.OfType<ShareContentTabViewModel>().Single().ShareOptions.OfType<StopPresentingViewModel>().First();

            // With nothing shared there is nothing to stop, and no message is built.
            await stop.Stop();

            // The reply to RequestStream for an uploaded file, PlayStream's reply naming the file on
            // the box, and the reply to a mirror's Join.
            socket.Reply(MessageType.DidRequestStreams, "{'uri':'/ml/request_stream','value':{'id':4,'connection_id':3,'approved':true,'type':'audio_video','async_uri_template':'/am/4/'}}");
            socket.Reply(MessageType.play_stream, "{'uri':'/ml/am/4/play/9','value':'file:///up/IMG_1.JPG'}");
            socket.Reply(MessageType.join, "{'uri':'/ml/connections/3/join','value':{'id':5,'connection_id':3,'approved':true,'type':'audio_video','async_uri_template':'/am/5/'}}");
            Assert.Equal(new[] { (4, "file:///up/IMG_1.JPG") }, shared.SharedFileStreamList.Select(f => (f.StreamId, f.FileNameOnBox)));
            Assert.Equal(new[] { 5 }, shared.SharedWebRtcStreamList.Select(w => w.StreamId));

            // Now the first stop message is built: a table stop.
            await Assert.ThrowsAsync<KeyNotFoundException>(() => stop.Stop());
        }

        [Fact]
        public async Task A_tap_on_the_thumbnail_boxes_the_item_under_it_and_the_boxs_Yes_stops_that_item()
        {
            MediaOptionPage page = null;
            var socket = await Session(d => page = new MediaOptionPage(d));
            // Two items shown side by side; the second is this client's (connection 0).
            socket.Reply(MessageType.session_streams_details, "{'uri':'/ml/streams','value':[" +
                "{'id':11,'connection_id':7,'async_uri_template':'/am/11/'},{'id':12,'connection_id':0,'async_uri_template':'/am/12/'}]}");
            socket.Reply(MessageType.session_video_port_details, "{'uri':'/ml/video_ports','value':[{'id':21},{'id':22}]}");
            socket.Reply(MessageType.global_streams_count, "{'uri':'/streams/count','value':2}");

            // The View tab.
            var tab = Tree(page).OfType<BadgeImageButtonRelativeLayout>().Single(t => t.Index == 1);
            TestPlatformServices.OnMainThread(() => tab.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(tab));
            var thumbnail = Tree(page).OfType<NoFlickerImageView>().Single();
            var view = thumbnail.Parent.Parent.Parent.Parent;
            var renderer = new Sharelink.Droid.Renderers.NoFlickerImageViewRenderer(Android.App.Application.Context);
            void Tap(float x, float y) => TestPlatformServices.OnMainThread(() =>
                renderer.Control.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(0, 0, Android.Views.MotionEventActions.Up, x, y, 0)));
            TestPlatformServices.OnMainThread(() =>
            {
                renderer.SetElement(thumbnail);
                renderer.Control.Layout(0, 0, 400, 300);
            });

            // The right half, mid-height: the second item.
            Tap(300, 150);
            var box = Tree(page).OfType<ContentSelectorView>().Single();
            Assert.True(box.IsVisible);
            Assert.Equal(new Rectangle(1, 0.5, 0.5, 0.5), AbsoluteLayout.GetLayoutBounds(box));

            // Above the two items: none, and the box goes.
            Tap(100, 20);
            Assert.False(box.IsVisible);

            // The box's click asks first; Yes stops the item: its stop message is a table stop.
            Tap(300, 150);
            TestPlatformServices.OnMainThread(() => ((IVisualElementController)Application.Current.MainPage).IsPlatformEnabled = true);
            var subscriber = new object();
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (p, a) => a.SetResult(a.Title == "Stop Sharing Media Item"));
            try
            {
                var click = view.GetType().GetMethod("OnHighlightBoxClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                var stop = await Assert.ThrowsAsync<KeyNotFoundException>(() => Device.InvokeOnMainThreadAsync(() => (Task)click.Invoke(view, new object[] { box, EventArgs.Empty })).WaitAsync(TimeSpan.FromSeconds(10)));
                Assert.Contains("StopStreamByURI", stop.Message);
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            }
        }
    }
}
