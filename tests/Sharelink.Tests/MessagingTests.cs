/*
 * Tests how the Messenger routes messages by type and by token, and that each Unregister overload
 * stops only what it names. Every test registers plain objects as receivers and records what
 * reaches them in lists.
 */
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
            // A messenger of the test's own: the app's view models listen on CrossMessaging.Current.
            var messenger = new Messenger();
            var group = new object();
            var notified = new List<object>();
            var closed = new List<string>();
            var header = new object();
            var page = new object();
            var card = new object();

            messenger.Register<NotificationMessage>(header, m => notified.Add(m.Sender));
            // Registered under a token, so only sends with that same token reach it; the untokened
            // Discovered send does not.
            messenger.Register<NotificationMessage>(page, "CloseAddDevicePage", m => closed.Add(m.Notification), false);
            // Listens for a different message type, so neither NotificationMessage send reaches
            // it.
            messenger.Register<DiscoveredDeviceModelMessage>(card, m => notified.Add(m));

            messenger.Send(new NotificationMessage(group, "Discovered"));
            messenger.Send(new NotificationMessage("closing"), "CloseAddDevicePage");

            // The header got only the untokened send, and the card got nothing.
            Assert.Equal(new[] { group }, notified);
            Assert.Equal(new[] { "closing" }, closed);

            messenger.Unregister(header);
            messenger.Unregister(page);
            messenger.Unregister(card);
        }

        [Fact]
        public void Nothing_is_delivered_after_unregistering()
        {
            var messenger = new Messenger();
            var received = new List<string>();
            var page = new object();
            var view = new object();
            void OnConnectionClosed(NotificationMessage m) => received.Add("page");

            messenger.Register<NotificationMessage>(page, OnConnectionClosed);
            messenger.Register<NotificationMessage>(view, m => received.Add("view"));
            messenger.Register<DiscoveredDeviceModelMessage>(view, m => received.Add("model"));

            // Removes only this handler for this type, so the view's handlers still fire.
            messenger.Unregister<NotificationMessage>(page, OnConnectionClosed);
            messenger.Send(new NotificationMessage("DeviceDisconnected"));
            Assert.Equal(new[] { "view" }, received);

            // Removes the view's NotificationMessage handlers only; its
            // DiscoveredDeviceModelMessage handler still fires.
            messenger.Unregister<NotificationMessage>(view);
            messenger.Send(new NotificationMessage("DeviceDisconnected"));
            messenger.Send(new DiscoveredDeviceModelMessage(null));
            Assert.Equal(new[] { "view", "model" }, received);

            // The overload without a type removes every remaining registration of the view.
            messenger.Unregister(view);
            messenger.Send(new DiscoveredDeviceModelMessage(null));
            Assert.Equal(new[] { "view", "model" }, received);
        }
    }
}
