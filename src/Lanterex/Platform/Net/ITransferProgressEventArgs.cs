namespace Lanterex.Platform.Net
{
    /// <summary>
    /// Adds byte counts, throughput and the kind of transfer (uploading, downloading, deleting or
    /// listing) to basic progress reporting.
    /// </summary>
    public interface ITransferProgressEventArgs : IProgressChangedEventArgs
    {
        long BytesPerSecond { get; }

        long BytesTransferred { get; }

        long TotalBytesToTransfer { get; }

        TransferAction Action { get; }
    }
}
