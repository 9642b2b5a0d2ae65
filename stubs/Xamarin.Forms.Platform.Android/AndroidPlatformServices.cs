// Stand-in for Xamarin.Forms.Platform.Android: the IPlatformServices that Forms.Init installs.
// The main thread is the thread that runs Looper.MainLooper (a host prepares and runs it);
// BeginInvokeOnMainThread and StartTimer post to it.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;
using AContext = Android.Content.Context;

namespace Xamarin.Forms.Platform.Android
{
    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient httpClient = new HttpClient();
        readonly AContext context;

        public AndroidPlatformServices(AContext context)
        {
            this.context = context;
        }

        internal static Handler MainHandler
        {
            get
            {
                var looper = Looper.MainLooper;
                if (looper == null)
                {
                    throw new InvalidOperationException("There is no main thread: the host must call Looper.PrepareMainLooper() and Looper.Loop().");
                }
                return new Handler(looper);
            }
        }

        public bool IsInvokeRequired
        {
            get { return Looper.MyLooper() != Looper.MainLooper; }
        }

        public string RuntimePlatform
        {
            get { return Device.Android; }
        }

        /// <summary>
        /// This stub always gives Light, while Xamarin.Forms on Android reads the night mode of the
        /// current configuration and can give Dark.
        /// </summary>
        public OSAppTheme RequestedTheme
        {
            get { return OSAppTheme.Light; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            MainHandler.Post(action);
        }

        /// <summary>Calls the callback on the main thread every interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var handler = MainHandler;
            long delay = (long)interval.TotalMilliseconds;
            Action tick = null;
            tick = () =>
            {
                if (callback())
                {
                    handler.PostDelayed(tick, delay);
                }
            };
            handler.PostDelayed(tick, delay);
        }

        public Ticker CreateTicker()
        {
            return new AndroidTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>Android's named font sizes (in device-independent units).</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Title:
                    return 24;
                default:
                    return 14;
            }
        }

        /// <summary>
        /// This stub gives Color.Default for every name, while Xamarin.Forms on Android returns the
        /// matching system color for the named platform colors it knows.
        /// </summary>
        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return httpClient.GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new IsolatedStorage(Path.Combine(context.FilesDir.Path, "IsolatedStorage"));
        }

        /// <summary>No browser here: the uri is written to standard output.</summary>
        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("OpenUri: " + uri);
        }

        /// <summary>Ends the main thread's loop.</summary>
        public void QuitApplication()
        {
            Looper.MainLooper?.Quit();
        }

        /// <summary>
        /// Nothing is rendered, so a label's or button's text is estimated (half the font size a
        /// character, one line of 1.2 font sizes); other views ask for no size of their own.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double fontSize = 0;
            if (view is Label label)
            {
                text = label.Text;
                fontSize = label.FontSize;
            }
            else if (view is Button button)
            {
                text = button.Text;
                fontSize = button.FontSize;
            }
            if (string.IsNullOrEmpty(text))
            {
                return new SizeRequest(new Size(0, 0));
            }
            return new SizeRequest(new Size(text.Length * fontSize * 0.5, fontSize * 1.2));
        }

        /// <summary>Animation ticks: a timer every 16 ms sends the signals on the main thread.</summary>
        sealed class AndroidTicker : Ticker
        {
            Timer timer;

            /// <summary>
            /// In this stub a 16 ms thread-pool timer drives the ticks, while Xamarin.Forms on
            /// Android ticks with the display's frames.
            /// </summary>
            protected override void EnableTimer()
            {
                var handler = MainHandler;
                timer = new Timer(_ => handler.Post(() => SendSignals()), null, 0, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        /// <summary>The app's store: a folder under its files folder.</summary>
        sealed class IsolatedStorage : IIsolatedStorageFile
        {
            readonly string root;

            public IsolatedStorage(string root)
            {
                this.root = root;
                Directory.CreateDirectory(root);
            }

            string Full(string path)
            {
                return Path.Combine(root, path);
            }

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path)
            {
                return Task.FromResult(Directory.Exists(Full(path)));
            }

            public Task<bool> GetFileExistsAsync(string path)
            {
                return Task.FromResult(File.Exists(Full(path)));
            }

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
            {
                return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
            {
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
            }

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }
}
