namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// A participant card's item as the card binds it: its Relationship dims the card through the
  /// discovery not-reachable converter.
  /// </summary>
  public interface IParticipant
  {
    DiscoveryRelationshipFlags Relationship { get; }
  }
}
