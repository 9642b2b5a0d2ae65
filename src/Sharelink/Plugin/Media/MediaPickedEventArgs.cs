/*
 * Carries the outcome of one media pick request, keyed by request id, and turns it into a
 * Task<MediaFile>. The task holds either a picked file, a null result for a cancel, or a fault.
 */
using System;
using System.Threading.Tasks;

using Sharelink.Plugin.Abstractions.Media;

namespace Sharelink.Plugin.Media
{
    internal class MediaPickedEventArgs : EventArgs
    {
        public MediaPickedEventArgs (int id, Exception error)
        {
            RequestId = id;
            IsCanceled = true;
            Media = null;
            // The error form also marks the request as canceled, so ToTask completes it with null
            // rather than with the exception.
            Error = error ?? throw new ArgumentNullException ("error");
        }

        public MediaPickedEventArgs (int id, bool isCanceled, MediaFile media = null)
        {
            RequestId = id;
            Error = null;
            IsCanceled = isCanceled;

            // A result that is not canceled must carry media; a canceled one may pass null.
            if (!IsCanceled && media == null)
            {
                throw new ArgumentNullException ("media");
            }

            Media = media;
        }

        public int RequestId { get; private set; }

        public bool IsCanceled { get; private set; }

        public Exception Error { get; private set; }

        public MediaFile Media { get; private set; }

        public Task<MediaFile> ToTask ()
        {
            var tcs = new TaskCompletionSource<MediaFile> ();

            // Cancel is tested before Error, which decides the outcome when both are set.
            if (IsCanceled)
            {
                tcs.SetResult (null);
            }
            else if (Error != null)
            {
                tcs.SetException (Error);
            }
            else
            {
                tcs.SetResult (Media);
            }

            return tcs.Task;
        }
    }
}
