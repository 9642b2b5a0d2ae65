namespace Lanterex.Platform.Messaging
{
    /// <summary>
    /// The app-wide messenger.
    /// </summary>
    public static class CrossMessaging
    {
        public static Messenger Current { get; } = new Messenger();
    }
}
