namespace Lanterex.Platform.Messaging
{
    /// <summary>
    /// A message that is just a piece of text, optionally with the object it is about as Sender.
    /// </summary>
    public class NotificationMessage : MessageBase
    {
        public NotificationMessage(string notification)
        {
            Notification = notification;
        }

        public NotificationMessage(object sender, string notification)
            : base(sender)
        {
            Notification = notification;
        }

        public string Notification { get; }
    }
}
