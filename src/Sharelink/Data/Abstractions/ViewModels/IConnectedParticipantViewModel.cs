/*
 * A participant entry that adds a command to disconnect it.
 */
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IConnectedParticipantViewModel : IParticipantViewModel
  {
    ICommand DisconnectCommand { get; }
  }
}
