/*
 * List of per-user content groups with a stop-all command and total count; its Obsolete error flag
 * makes the compiler reject references from code not itself marked obsolete.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
    /// <summary>
    /// Creates Collection for <see cref="IManageContentGroupViewModel"/>.  based on username
    /// </summary>
    [System.Obsolete("Not used anymore Requirment Changed We added a new class", true)]
    public interface IManageContentListViewModel : IDisposable
    {
        ICommand StopAllCommand { get; }
        bool IsStopAllVisible { get; }
        ObservableCollection<IManageContentGroupViewModel> ContentGroups { get; }
        int AllContentsCount { get; }
    }

}
