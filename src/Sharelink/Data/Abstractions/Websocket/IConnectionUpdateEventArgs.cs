/*
 * Participant connection update: connection ID and age, participant name, and its
 * ParticipantConnectionStatus, all settable.
 */
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Data.Abstractions.Websocket
{
  public interface IConnectionUpdateEventArgs
  {
    int ConnectionID { get; set; }
    int ConnectionAge { get; set; }
    string ParticipantName { get; set; }
    ParticipantConnectionStatus ConnectionStatus { get; set; }
  }
}
