using System.Threading.Tasks;
using Sharelink.Plugin.Abstractions.Media;

namespace Sharelink.Infrastructure.Views
{
    public partial class ViewAndSharePhotoPage
    {
        /// <summary>
        /// Retake or reselect: the camera again for a taken picture, the picker (from the cloud
        /// when the page was opened from it) otherwise. A cancelled or dropped pick keeps the
        /// current photo; a new one replaces it and the page shows it.
        /// </summary>
        async Task PickOrTakePhotoOrVideo()
        {
            MediaFile file;
            if (MediaAction == MediaActionType.TakePicture)
                file = await SharelinkApp.Media.TakePhotoAsync();
            else
                file = await SharelinkApp.Media.PickPhotoAsync(null, useCloud);

            if (file != null)
                Vm.LastImageFile = file;
        }
    }
}
