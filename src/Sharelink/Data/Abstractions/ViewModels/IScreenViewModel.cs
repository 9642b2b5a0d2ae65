namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// Option that mirrors the screen to the device over WebRTC.
  /// </summary>
  public interface IScreenViewModel : IShareableViewModel
  {
  }
}
