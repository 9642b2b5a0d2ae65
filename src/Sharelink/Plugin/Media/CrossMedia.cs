/*
 * Exposes one lazily created media implementation through a static facade and wraps its photo and
 * video calls with fixed default options. Current creates the implementation on first access and
 * hands it out from then on. Each static helper passes its options to that instance and returns
 * the resulting MediaFile, or null. Supported lists file extensions and MIME types grouped by
 * audio, image and video.
 */
using System;
using System.Threading.Tasks;
namespace Sharelink.Plugin.Media
{
    using Plugin.Abstractions.Media;
    using Plugin.Utility;
    using System.Diagnostics;
    /// <summary>
    ///  Cross platform Media implementations
    /// </summary>
    public class CrossMedia
    {
        /// <summary>
        /// Default ctor
        /// </summary>
        CrossMedia() { }

        /// <summary>
        /// With PublicationOnly, threads racing on first access may each run CreateInstance, but
        /// only one result is stored and returned to all; an exception from the factory is not
        /// cached, so a later access tries again.
        /// </summary>
        static Lazy<IMedia> Implementation = new Lazy<IMedia>(() => CreateInstance(), System.Threading.LazyThreadSafetyMode.PublicationOnly);
        static IMedia CreateInstance()
        {
            return new MediaImplementation();
        }

        /// <summary>
        /// Current settings to use
        /// </summary>
        public static IMedia Current
        {
            get
            {
                var ret = Implementation.Value;
                // A null instance is turned into a NotImplementedException rather than handed to
                // callers.
                if (ret == null)
                {
                    throw NotImplementedInReferenceAssembly();
                }
                return ret;
            }
        }

        internal static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
        }

        public static async Task<MediaFile> TakePhotoAsync()
        {
            // The file name comes from the local clock in yyyyMMdd_HHmmss form plus ".jpg", so it
            // changes once per second; the photo is also saved to the album at full size and
            // quality, with the rear camera preselected and cropping off.
            var file = await Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Name = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg",
                Directory = "IxroLor",
                SaveToAlbum = true,
                PhotoSize = PhotoSize.Large,
                DefaultCamera = CameraDevice.Rear,
                CompressionQuality = 100,
                AllowCropping = false,
            });
            if (file == null) { return null; }
            return file;
        }
        public static async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, bool useCloud = false)
        {
            // These defaults apply only when the caller passes null; a caller's own options object
            // is passed through as is.
            if (options == null)
            {
                options = new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Large,
                    CompressionQuality = 100
                };
            }
            var file = await Current.PickPhotoAsync(options, useCloud);
            if (file != null)
            {
                return file;
            }
            // A null result is logged at Info level before null is returned to the caller.
            Utility.CrossUtility.Current.DebugLogger.Trace(Data.Abstractions.Enums.LogLevel.Info, "PickPhotoAsync() returned null", "PickPhotoAsync");
            return null;
        }

        public static async Task<MediaFile> PickVideoAsync()
        {
            // Uses the same defaults as the photo picker, with no cloud flag passed on.
            var options = new PickMediaOptions
            {
                PhotoSize = PhotoSize.Large,
                CompressionQuality = 100
            };
            var file = await Current.PickVideoAsync (options);
            if (file != null)
            {
                return file;
            }
            return null;
        }

        /// <summary>
        /// Each property builds a new array on every read, so a caller can change the returned
        /// array without affecting later reads.
        /// </summary>
        public static class Supported
        {
            public static string[] Audio { get { return new string[] { "aac", "m1a", "m2a", "m4a", "mp1", "mp2", "mp3", "mpa", "mpeg", "wav", }; } }
            public static string[] Image { get { return new string[] { "bmp", "gif", "jpeg", "jpg", "png", "tif", "tiff" }; } }
            public static string[] Video { get { return new string[] { "264", "avi", "flv", "m2t", "m2ts", "m4v", "mkv", "mov", "mp4", "mpg", "sdp", "ts" }; } }

            public static string[] MIMEAudio { get { return new string[] { "audio/aac", "audio/m4a", "audio/mpeg", "video/mpeg", "video/mpeg" , "audio/wav"}; } }
            public static string[] MIMEVideo { get { return new string[] { "video/x-msvideo", "video/x-m4v", "video/x-matroska", "video/quicktime", "video/mp4", "video/mpeg", "application/sdp" }; } }
            public static string[] MIMEImage { get { return new string[] { "image/bmp", "image/gif", "image/jpeg", "image/png", "image/tiff" }; } }
        }
    }
}
