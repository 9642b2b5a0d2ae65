// Stand-in for Xamarin.Forms.Platform.Android: the image source handlers that
// the app's renderers use. A handler gives a bitmap when the image's bytes are found (the
// stand-in bitmap holds no pixels), null otherwise.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ABitmap = Android.Graphics.Bitmap;
using AContext = Android.Content.Context;

namespace Xamarin.Forms.Platform.Android
{
    public interface IImageSourceHandler : IRegisterable
    {
        Task<ABitmap> LoadImageAsync(ImageSource imagesource, AContext context, CancellationToken cancelationToken = default(CancellationToken));
    }

    /// <summary>A file image is a path, or a file of the Resources/drawable folder next to the app.</summary>
    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public Task<ABitmap> LoadImageAsync(ImageSource imagesource, AContext context, CancellationToken cancelationToken = default(CancellationToken))
        {
            var file = (imagesource as FileImageSource)?.File;
            if (string.IsNullOrEmpty(file))
            {
                return Task.FromResult<ABitmap>(null);
            }
            bool found = File.Exists(file) || File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", "drawable", file));
            return Task.FromResult(found ? NewBitmap() : null);
        }

        internal static ABitmap NewBitmap()
        {
            return ABitmap.CreateBitmap(1, 1, ABitmap.Config.Argb8888);
        }
    }

    public sealed class StreamImagesourceHandler : IImageSourceHandler
    {
        public Task<ABitmap> LoadImageAsync(ImageSource imagesource, AContext context, CancellationToken cancelationToken = default(CancellationToken))
        {
            return StreamLoader.LoadAsync(imagesource as IStreamImageSource, cancelationToken);
        }
    }

    public sealed class ImageLoaderSourceHandler : IImageSourceHandler
    {
        public Task<ABitmap> LoadImageAsync(ImageSource imagesource, AContext context, CancellationToken cancelationToken = default(CancellationToken))
        {
            return StreamLoader.LoadAsync(imagesource as IStreamImageSource, cancelationToken);
        }
    }

    static class StreamLoader
    {
        internal static async Task<ABitmap> LoadAsync(IStreamImageSource source, CancellationToken cancellationToken)
        {
            if (source == null)
            {
                return null;
            }
            using (var stream = await source.GetStreamAsync(cancellationToken).ConfigureAwait(false))
            {
                if (stream == null)
                {
                    return null;
                }
                var buffer = new MemoryStream();
                await stream.CopyToAsync(buffer, cancellationToken).ConfigureAwait(false);
                // Here any non-empty stream gives a 1×1 bitmap, even bytes that are not an image.
                // The Forms handlers decode the bytes with Android's BitmapFactory, which gives
                // null for data it cannot decode.
                return buffer.Length > 0 ? FileImageSourceHandler.NewBitmap() : null;
            }
        }
    }
}
