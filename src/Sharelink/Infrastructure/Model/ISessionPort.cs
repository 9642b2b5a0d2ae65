namespace Sharelink.Infrastructure.Model
{
    /// <summary>
    /// Port tied to one stream through stream_id.
    /// </summary>
    public interface ISessionPort : ISessionIdentity
    {
        /// <summary>
        /// Associated stream with this audio port
        /// </summary>
        int stream_id { get; set; }
    }
}
