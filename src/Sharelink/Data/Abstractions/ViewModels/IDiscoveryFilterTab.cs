/*
 * A discovery filter tab: a view model with a position index and an icon.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IDiscoveryFilterTab : IViewModelBase
  {
    int Index { get; set; }
    string Icon { get; set; }
  }
}
