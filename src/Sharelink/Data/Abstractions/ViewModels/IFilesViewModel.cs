namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// Option that shares an image or video file picked from the device or the cloud.
  /// </summary>
  public interface IFilesViewModel : IShareableViewModel
  {
  }
}
