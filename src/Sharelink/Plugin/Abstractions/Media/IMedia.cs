using System.Threading.Tasks;

namespace Sharelink.Plugin.Abstractions.Media
{
    /// <summary>
    /// Picking photos and videos and taking photos. The tasks give null when the user cancels.
    /// </summary>
    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsPickPhotoSupported { get; }

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        /// <summary>
        /// useCloud lets the user pick from cloud storage as well as the device.
        /// </summary>
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options, bool useCloud);

        Task<MediaFile> PickVideoAsync(PickMediaOptions options);
    }
}
