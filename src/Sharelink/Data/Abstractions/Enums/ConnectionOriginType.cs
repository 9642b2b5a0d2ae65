/*
 * Lists connection origin kinds. ml_app is 0, and the rest follow in declared order.
 */
namespace Sharelink.Data.Abstractions.Enums
{
	public enum ConnectionOriginType
	{
		ml_app = 0,
		webrtc_player,
		hdmi_player,
		airplay_player,
		media_player,
		NONE,
		Participant
	}
}
