/*
 * Participant awaiting admission: accept and decline commands with their button images, plus a
 * WaitingTime timestamp and its humanized text.
 */
using System;
using System.Windows.Input;

namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IPendingParticipantViewModel: IParticipantViewModel
  {
    ICommand AcceptCommand { get; }
    ICommand DeclineCommand { get; }
    DateTime WaitingTime { get; set; }
    string HumanizedWaitingTime { get; set; }
    string DeclineButtonImage { get;  }
    string AcceptButtonImage { get;  }
  }
}
