namespace Lanterex.Platform.Messaging
{
    /// <summary>
    /// Base of the app's messages. Sender is whoever the sender names, and may be null.
    /// </summary>
    public class MessageBase
    {
        public MessageBase()
        {
        }

        public MessageBase(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; protected set; }
    }
}
