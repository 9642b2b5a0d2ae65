namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// HDMI button that shows the HDMI input full screen on the device.
  /// </summary>
  public interface IHdmiFullscreenViewModel : IHdmiWindowViewModel
  {
  }
}
