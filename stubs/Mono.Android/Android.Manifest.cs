// Stand-in for Mono.Android: Android.Manifest.Permission, the names of the permissions an app
// declares in its manifest and asks for at run time.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
