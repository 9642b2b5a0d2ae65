/*
 * Shared view model base: busy flags, title texts, and appearing and disappearing hooks.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IViewModelBase
  {
    bool IsBusy { get; set; }
    bool IsNotBusy { get; }
    string SubTitle { get; set; }
    string Title { get; set; }
    void OnAppearing();
    void OnDisappearing();
  }
}
