// Stand-in for Mono.Android and its support bindings: namespaces that the app's Android head and
// platform plugins import without using a type from them. Each holds one empty type of the real
// namespace so that the using directives resolve.
namespace Android.Renderscripts
{
    public class RenderScript : Java.Lang.Object
    {
    }
}

namespace Android.Support.Design.Internal
{
    public class BottomNavigationItemView : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.View
{
    public static class ViewCompat
    {
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
    }
}

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
    }
}

namespace Java.Util.Concurrent
{
    public static class TimeUnit
    {
    }
}

namespace Java.Util.Concurrent.Locks
{
    public class ReentrantLock : Java.Lang.Object
    {
    }
}
