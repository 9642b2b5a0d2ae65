using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanterex.Platform.Messaging;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Messages;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Infrastructure.Views;
using Sharelink.Toolkit.Wrapper.WebSocket;
using Websockets.DroidBridge;
using Xunit;
using static Sharelink.Tests.ConnectJobsTests;
using static Sharelink.Tests.DiscoveryJobsTests;

namespace Sharelink.Tests
{
    /// <summary>
    /// The session jobs as far as they run without the hidden table: the upload of a shared photo,
    /// the menu's moderation rows and the end of a session. Runs only inside a network namespace
    /// of its own (README): the device stands on 127.0.0.1.
    /// </summary>
    [Collection("Forms host")]
    public class SessionJobsTests
    {
        /// <summary>
        /// The device's reply to a written chunk, as the bridge hands it on; its uri names the
        /// file operation the wrapper matches.
        /// </summary>
        const string WriteFileReply = "{\"uri\":\"write_file\"}";

        /// <summary>
        /// Makes the session page (or its view model) for a listed device with a socket, as a
        /// connect leaves it, and makes that device the connect service's (a tap on its card while
        /// it does not answer). Until the page is made the service holds another card's device: with
        /// a socket on the service's device, the share tab's HDMI option asks it for the
        /// full-screen state, a table stop.
        /// </summary>
        internal static async Task<T> SessionPage<T>(Func<IDiscoveredDeviceViewModel, T> make, IWebSocketWrapper socket = null)
        {
            var discovery = StartApp();
            var device = Discover(discovery, "room-1", "0");
            var service = Locator.Current.ConnectDeviceService;
            await service.Connect(ConnectWizardViewType.NONE, Discover(discovery, "room-2", "0"));
            device.Socket = socket ?? new WebSocketWrapper();
            var made = default(T);
            TestPlatformServices.OnMainThread(() => made = make(device));
            await service.Connect(ConnectWizardViewType.NONE, device);
            Settle();
            return made;
        }

        [Fact]
        public async Task The_file_goes_up_in_chunks_each_after_the_devices_write_file_reply_and_a_cancel_stops_it()
        {
            TestPlatformServices.StartAndroidHost();
            using var room = new HttpsDevice(0, path => path == "/api/login" ? "token-5" : path == "/api/wipc" ? null : string.Empty);
            var socket = new WebSocketWrapper();
            try
            {
                // Login and the websocket, which this device refuses: the socket's opening
                // message would be the table stop.
                Assert.False(await socket.Open("127.0.0.1:" + room.Port));
                var bridge = (BridgeProxy)socket.WebSocket;
                var uploads = room.Received.Where(r => r.Line.StartsWith("POST / "));
                var file = new string('#', 16384) + new string('$', 16384) + new string('%', 7232);

                // The name on the device, as TakePhotoViewModel gives it.
                var photo = socket.GetUniqueFileName("photo.jpg");
                Assert.Matches("^IMG_[0-9_]+\\.JPG$", photo);
                var upload = socket.UploadFileAsync(new MemoryStream(file.Select(c => (byte)c).ToArray()), photo, file.Length, CancellationToken.None);
                for (var chunk = 1; chunk <= 3; chunk++)
                {
                    WaitFor(() => uploads.Count() == chunk);
                    Thread.Sleep(300);
                    Assert.Equal(chunk, uploads.Count());
                    Assert.False(upload.IsCompleted);
                    bridge.RaiseMessage(WriteFileReply);
                }
                await upload.WaitAsync(TimeSpan.FromSeconds(10));

                Assert.All(uploads, r => Assert.Equal("NortxeSession=token-5", r.Cookie));
                Assert.All(uploads, r => Assert.Contains("filename=" + photo, r.Body));
                Assert.Equal(new[] { (16384, '#'), (16384, '$'), (7232, '%') }, uploads.Select(r => FilePart(r.Body)));

                // A second file, cancelled while its first chunk waits for the reply.
                var cancel = new CancellationTokenSource();
                var clip = socket.GetUniqueFileName("clip.mp4");
                var cancelled = socket.UploadFileAsync(new MemoryStream(new byte[40000]), clip, 40000, cancel.Token);
                WaitFor(() => uploads.Count() == 4);
                cancel.Cancel();
                await cancelled.WaitAsync(TimeSpan.FromSeconds(10));
                bridge.RaiseMessage(WriteFileReply);
                Thread.Sleep(300);
                Assert.Equal(4, uploads.Count());
                Assert.Matches("^VID_[0-9_]+\\.MP4$", clip);
                Assert.Contains("filename=" + clip, uploads.Last().Body);
            }
            finally
            {
                await socket.Close(false);
            }
        }

        /// <summary>
        /// The length and the first character of the form's file part.
        /// </summary>
        static (int, char) FilePart(string body)
        {
            var start = body.IndexOf("\r\n\r\n", body.IndexOf("name=file")) + 4;
            var end = body.LastIndexOf("\r\n--");
            return (end - start, body[start]);
        }

        [Fact]
        public async Task The_menu_has_the_Moderate_row_in_the_runtime_modes_and_Display_Power_and_Web_View_where_the_session_is_open_or_for_a_moderator()
        {
            // The device reports the default web share settings, so no change of them is raised.
            var vm = await SessionPage(d => new MediaOptionPageViewModel(d));
            var device = vm.MayLakeDevice;
            try
            {
                string[] Rows(AccessMode mode, Role role)
                {
                    // As the device's access_mode reply and the role page set them.
                    device.Model.AccessMode = mode.ToString();
                    device.Credentials.Role = role;
                    PopupMenuOptionsPage menu = null;
                    TestPlatformServices.OnMainThread(() => menu = new PopupMenuOptionsPage(vm));
                    return Texts(menu).Where(t => t == "Moderate" || t == "Display Power" || t == "Web View").ToArray();
                }

                Assert.Equal(new[] { "Display Power", "Web View" }, Rows(AccessMode.Open, Role.Participant));
                Assert.Equal(new[] { "Moderate", "Display Power", "Web View" }, Rows(AccessMode.RuntimeOpen, Role.Participant));
                Assert.Equal(new[] { "Moderate" }, Rows(AccessMode.RuntimeModerated, Role.Participant));
                Assert.Equal(new[] { "Moderate", "Display Power", "Web View" }, Rows(AccessMode.RuntimeModerated, Role.Moderator));
                Assert.Empty(Rows(AccessMode.Moderated, Role.Participant));
                Assert.Equal(new[] { "Display Power", "Web View" }, Rows(AccessMode.Moderated, Role.Moderator));

                // The Manage tab (the third) has a width for a moderator or a participant only.
                MediaOptionBottomViewGrid tabs = null;
                TestPlatformServices.OnMainThread(() => tabs = new MediaOptionBottomViewGrid(vm.TabCollection, vm));
                Assert.True(tabs.ColumnDefinitions[2].Width.IsStar);
                TestPlatformServices.OnMainThread(() => device.Credentials.Role = Role.None);
                Assert.Equal(0, tabs.ColumnDefinitions[2].Width.Value);
            }
            finally
            {
                device.Credentials.Role = Role.None;
            }
        }

        [Fact]
        public async Task The_close_message_the_socket_sends_reaches_the_share_tab_and_the_page_over_the_session_which_says_why()
        {
            var session = await SessionPage(d => new MediaOptionPage(d));
            Settings.Current.IsConnectedToDevice = true;
            Settings.Current.HasSessionEndedEventHandledByUI = false;
            // The share tab's page for a picked file, shown over the session.
            var share = ((MediaOptionPageViewModel)session.BindingContext).TabCollection.OfType<ShareContentTabViewModel>().Single();
            MediaStorageDestinationChoicePage page = null;
            TestPlatformServices.OnMainThread(() => page = new MediaStorageDestinationChoicePage(share.DiscoveredDevice, share));

            var alerts = LostConnectionAlerts(page);

            Assert.False(Settings.Current.IsConnectedToDevice);
            Assert.Equal(new[] { "Lost Connection: You have been disconnected from the ShareLink Pro device." }, alerts);
        }
    }
}
