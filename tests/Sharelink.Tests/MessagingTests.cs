using System.Collections.Generic;
using Lanterex.Platform.Messaging;
using Sharelink.Data.Abstractions.Model;
using Xunit;

namespace Sharelink.Tests
{
    public class MessagingTests
    {
        [Fact]
        public void A_message_reaches_the_receivers_of_its_type_and_token_only()
        {
            var group = new object();
            var notified = new List<object>();
            var closed = new List<string>();
            var header = new object();
            var page = new object();
            var card = new object();

            CrossMessaging.Current.Register<NotificationMessage>(header, m => notified.Add(m.Sender));
            CrossMessaging.Current.Register<NotificationMessage>(page, "CloseAddDevicePage", m => closed.Add(m.Notification), false);
            CrossMessaging.Current.Register<DiscoveredDeviceModelMessage>(card, m => notified.Add(m));

            CrossMessaging.Current.Send(new NotificationMessage(group, "Discovered"));
            CrossMessaging.Current.Send(new NotificationMessage("closing"), "CloseAddDevicePage");

            Assert.Equal(new[] { group }, notified);
            Assert.Equal(new[] { "closing" }, closed);

            CrossMessaging.Current.Unregister(header);
            CrossMessaging.Current.Unregister(page);
            CrossMessaging.Current.Unregister(card);
        }

        [Fact]
        public void Nothing_is_delivered_after_unregistering()
        {
            var received = new List<string>();
            var page = new object();
            var view = new object();
            void OnConnectionClosed(NotificationMessage m) => received.Add("page");

            CrossMessaging.Current.Register<NotificationMessage>(page, OnConnectionClosed);
            CrossMessaging.Current.Register<NotificationMessage>(view, m => received.Add("view"));
            CrossMessaging.Current.Register<DiscoveredDeviceModelMessage>(view, m => received.Add("model"));

            CrossMessaging.Current.Unregister<NotificationMessage>(page, OnConnectionClosed);
            CrossMessaging.Current.Send(new NotificationMessage("DeviceDisconnected"));
            Assert.Equal(new[] { "view" }, received);

            CrossMessaging.Current.Unregister<NotificationMessage>(view);
            CrossMessaging.Current.Send(new NotificationMessage("DeviceDisconnected"));
            CrossMessaging.Current.Send(new DiscoveredDeviceModelMessage(null));
            Assert.Equal(new[] { "view", "model" }, received);

            CrossMessaging.Current.Unregister(view);
            CrossMessaging.Current.Send(new DiscoveredDeviceModelMessage(null));
            Assert.Equal(new[] { "view", "model" }, received);
        }
    }
}
