/*
 * Contract for the list of connected participants: an observable collection with count, empty and
 * visibility flags, a disconnect-all command with its image, and Init and UnInit calls alongside
 * Dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IConnectedParticipantListViewModel: IDisposable
  {
    ICommand DisconnectAllCommand { get; }
    bool IsDisconnectAllVisible { get; }
    bool IsVisibleList { get; }
    bool IsListEmpty { get; }
    ObservableCollection<IConnectedParticipantViewModel> ConnectedParticipants { get; }
    int ConnectedParticipantsCount { get; }

    void Init();
    void UnInit();
    string DisconnectAllButtonImage { get; }


  }
}
