using System;

namespace Lanterex.Platform.Net
{
    /// <summary>
    /// The settings of one chunked upload, as UploadFormDataAsync takes them.
    /// </summary>
    public class UploadConfig : IUploadConfig
    {
        public Uri Address { get; set; }

        public string RemotePath { get; set; }

        public string Filename { get; set; }

        public long FileLength { get; set; }

        public int ChunkSizeRequest { get; set; }

        public UploadChunkMethod ChunkMethod { get; set; }
    }
}
