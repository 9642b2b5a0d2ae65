using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Sharelink.Infrastructure.Services;
using Sharelink.Infrastructure.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Sharelink.Tests
{
    /// <summary>
    /// The least of a Forms host the controls need: a runtime platform, a main thread with its
    /// queue, and named font sizes. Only what the tests reach is served.
    /// </summary>
    internal class TestPlatformServices : IPlatformServices
    {
        public static readonly TestPlatformServices Current = new TestPlatformServices();

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread mainThread;

        TestPlatformServices()
        {
            mainThread = new Thread(() =>
            {
                // As on Android, awaits on the main thread continue on it.
                SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
                foreach (var action in queue.GetConsumingEnumerable()) action();
            }) { IsBackground = true };
            mainThread.Start();
        }

        /// <summary>
        /// Makes this host the running one, as the given platform and idiom.
        /// </summary>
        public static void Use(string platform, TargetIdiom idiom)
        {
            Current.RuntimePlatform = platform;
            Device.PlatformServices = Current;
            Device.SetIdiom(idiom);
        }

        static readonly object StartLock = new object();

        /// <summary>
        /// The system resources an Application reads at construction; none are needed here.
        /// </summary>
        class NoSystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// As Android and MainActivity.SetIoc before LoadApplication: this host as an Android phone,
        /// the application context, the app resource (a placeholder) and the resolver, once per
        /// process. The extra setup runs under the same lock.
        /// </summary>
        public static void StartAndroidHost(Action then = null)
        {
            Use(Device.Android, TargetIdiom.Phone);
            lock (StartLock)
            {
                DependencyService.Register<ISystemResourcesProvider, NoSystemResources>();
                if (Android.App.Application.Context == null)
                    new Android.App.Application();
                if (Lanterex.Platform.Utility.CrossUtility.Current.AppResourceFunc == null)
                    Lanterex.Platform.Utility.CrossUtility.Current.AppResourceFunc = () => new Lanterex.Platform.Abstractions.AppResource(new byte[0], string.Empty);
                if (!Lanterex.IOC.Resolver.IsSet)
                {
                    var container = new Lanterex.IOC.SimpleContainer();
                    container.Register<Lanterex.IOC.IDependencyContainer>(_ => container);
                    Lanterex.IOC.Resolver.SetResolver(container.GetResolver());
                }
                then?.Invoke();
            }
        }

        /// <summary>
        /// The app, as LoadApplication is handed it at a start. A start on Android is a new process:
        /// the handlers that an earlier test's app attached to the process-wide connect wizard and
        /// connect service go first, so only this app opens its wizard page.
        /// </summary>
        public static SharelinkApp NewApp()
        {
            var service = (ConnectDeviceService)Locator.Current.ConnectDeviceService;
            DropAppHandlers(service.ConnectWizardVM, "dialogChangeRequest");
            DropAppHandlers(service, "_successfullyConnected");
            return new SharelinkApp();
        }

        static void DropAppHandlers(object owner, string eventField)
        {
            var field = owner.GetType().GetField(eventField, BindingFlags.NonPublic | BindingFlags.Instance);
            var handlers = (Delegate)field.GetValue(owner);
            foreach (var handler in handlers?.GetInvocationList() ?? new Delegate[0])
                if (handler.Target is SharelinkApp)
                    handlers = Delegate.Remove(handlers, handler);
            field.SetValue(owner, handlers);
        }

        /// <summary>
        /// Runs the test body on the main thread, as app code runs, and hands its failure back.
        /// </summary>
        public static void OnMainThread(Action body) => Device.InvokeOnMainThreadAsync(body).GetAwaiter().GetResult();

        public string RuntimePlatform { get; set; }

        public bool IsInvokeRequired => Thread.CurrentThread != mainThread;

        public void BeginInvokeOnMainThread(Action action) => queue.Add(action);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public Ticker CreateTicker() => new QueueTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() => { if (callback()) StartTimer(interval, callback); }));
        public void QuitApplication() => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => TestPlatformServices.Current.BeginInvokeOnMainThread(() => d(state));
        }

        /// <summary>
        /// Animation ticks, sent on the main thread every 16 ms while an animation runs.
        /// </summary>
        class QueueTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Current.BeginInvokeOnMainThread(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }

    /// <summary>
    /// Tests that set the Forms host run one at a time: the host is process-wide.
    /// </summary>
    [CollectionDefinition("Forms host", DisableParallelization = true)]
    public class FormsHostCollection
    {
    }
}
