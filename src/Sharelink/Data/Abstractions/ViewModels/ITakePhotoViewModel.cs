using System.Threading.Tasks;
using Lanterex.Platform.Net;

namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// Upload of one taken or picked photo to the device. Dispose cancels a running upload.
  /// </summary>
  public interface ITakePhotoViewModel : IViewModelBase
  {
    event UploadFileCompletedEventHandler<long> UploadFileCompleted;

    Task Dispose();
  }
}
