/*
 * Base participant contract: a display name and a connection ID.
 */
namespace Sharelink.Data.Abstractions.ViewModels
{
  public interface IParticipantViewModel
  {
    string ParticipantName { get; set; }
    int ParticipantConnectionID { get; set; }
  }
}
