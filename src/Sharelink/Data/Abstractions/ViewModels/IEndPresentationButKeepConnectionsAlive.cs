/*
 * Shareable action whose parent is the presentation tab view model.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IEndPresentationButKeepConnectionsAlive: IShareableViewModel, IViewModelBase
  {
    IPresentationTabViewModel Parent { get;  }
  }
}
