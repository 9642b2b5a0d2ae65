using System.Threading.Tasks;
using Sharelink.Plugin.Abstractions.Media;

namespace Sharelink.Plugin.Media
{
    /// <summary>
    /// Android implementation of IMedia. The host has no camera and no gallery to hand a request
    /// to, so nothing is reported available and every request ends as cancelled (null).
    /// </summary>
    public class MediaImplementation : IMedia
    {
        public bool IsCameraAvailable => false;

        public bool IsTakePhotoSupported => false;

        public bool IsPickPhotoSupported => false;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult<MediaFile>(null);
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options, bool useCloud)
        {
            return Task.FromResult<MediaFile>(null);
        }

        public Task<MediaFile> PickVideoAsync(PickMediaOptions options)
        {
            return Task.FromResult<MediaFile>(null);
        }
    }
}
