using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// Creates Collection for IManageContentViewModel grouped by UserName.
  /// There is a new implentation of DataListViewModels with the value grouped pre-calculated.
  /// Keeping this implementation for the purpose of a learning example.
  /// </summary>
  [System.Obsolete("Not used anymore Requirment Changed We added a new class", true)]
  public interface IManageContentGroupViewModel
  {
    /// <summary>
    /// Marked obsolete as an error, so any reference fails to compile; members are kept only for
    /// the type.
    /// </summary>
    ICommand StopAllCommand { get; }
    bool IsStopAllVisible { get; set; }
    string UserName { get; }
    void AddContent(IManageContentViewModel content);
    void RemoveContent(IManageContentViewModel content);
    ObservableCollection<IManageContentViewModel> GroupContents { get; }
    int AllContentsCount { get; }
  }
}
