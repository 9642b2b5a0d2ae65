namespace Lanterex.Platform.Net
{
    /// <summary>
    /// Records how an upload was split. Zero means no chunking.
    /// </summary>
    public enum UploadChunkMethod
    {
        /// <summary>
        /// No chunking was performed, indicates the first chunk was uploaded successfully.
        /// </summary>
        None = 0,

        /// <summary>
        /// Chunking with HttpWebRequest
        /// </summary>
        ChunkedHttpWebRequest = 1,

        /// <summary>
        /// Chunking with WebClient
        /// </summary>
        ChunkedWebClient = 2
    }
}
