/*
 * Callback signature for transfer progress updates carrying byte counts, throughput and the
 * transfer action.
 */
namespace Lanterex.Platform.Net
{
    public delegate void TransferProgressChangedEventHandler(object sender, ITransferProgressEventArgs e);
}
