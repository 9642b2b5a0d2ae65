namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// Option that shares a website; it streams like screen mirroring.
  /// </summary>
  public interface IWebsiteViewModel : IScreenViewModel
  {
  }
}
