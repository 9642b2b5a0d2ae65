namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// The media page's tab that shares content to the device.
  /// </summary>
  public interface IShareContentTabViewModel : IMediaOptionTab
  {
  }
}
