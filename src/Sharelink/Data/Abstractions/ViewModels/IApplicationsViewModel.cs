namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// Option that mirrors application windows, each window shared as its own stream.
  /// </summary>
  public interface IApplicationsViewModel : IShareableViewModel
  {
  }
}
