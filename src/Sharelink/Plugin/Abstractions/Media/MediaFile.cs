using System;
using System.IO;

namespace Sharelink.Plugin.Abstractions.Media
{
    /// <summary>
    /// A photo or video file picked or taken by the user.
    /// </summary>
    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// Length of the file in bytes.
        /// </summary>
        public long Size => new FileInfo(Path).Length;

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// A new read stream over the file; the caller disposes it.
        /// </summary>
        public Stream GetPreviewStream()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(MediaFile));
            }
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
