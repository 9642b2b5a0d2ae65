/*
 * Stop action that adds a Stop overload taking a ShareContentType scope.
 */
using System.Threading.Tasks;
namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IStopPresenting: IShareableViewModel, IViewModelBase
  {
    IShareContentTabViewModel Parent { get; }
    Task Stop(ShareContentType t);
  }
}
