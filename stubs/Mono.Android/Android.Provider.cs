// Stand-in for Mono.Android: Android.Provider (MediaStore's camera intent, Settings' app details
// screen), the actions and extras of the system's intents.
namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }

    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}
