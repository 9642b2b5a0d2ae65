/*
 * Settings for a chunked upload: the target address and remote path, the file name and length, the
 * requested chunk size and the chunk method to use.
 */
namespace Lanterex.Platform.Net
{
    using System;

    public interface IUploadConfig
    {
        Uri Address { get; set; }

        string RemotePath { get; set; }

        string Filename { get; set; }

        long FileLength { get; set; }

        int ChunkSizeRequest { get; set; }

        UploadChunkMethod ChunkMethod { get; set; }
    }
}
