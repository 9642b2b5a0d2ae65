// Stand-in for the okhttp3 binding: the classes that the app's Okhttp3 interfaces name.
namespace Okhttp3
{
    public class Cookie : Java.Lang.Object
    {
    }

    public class Handshake : Java.Lang.Object
    {
    }

    public class HttpUrl : Java.Lang.Object
    {
    }

    public class Protocol : Java.Lang.Object
    {
    }

    public class Request : Java.Lang.Object
    {
    }

    public class Response : Java.Lang.Object
    {
    }

    public class Route : Java.Lang.Object
    {
    }

    public interface IInterceptorChain : Android.Runtime.IJavaObject
    {
    }
}
