namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// Option that shares a photo taken with the camera.
  /// </summary>
  public interface ICameraViewModel : IShareableViewModel
  {
  }
}
