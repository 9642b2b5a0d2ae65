/*
 * Lists share actions, ranging from content sources such as Screen and Website to ending sessions,
 * muting and group media; None is 0.
 */
namespace Sharelink.Data.Abstractions
{
	public enum ShareActionType
	{
		None = 0,
		Screen,
		Camera,
		LocalFile,
		CloudFile,
		LocalOrCloudFile,
		Website,
		StopPresenting,
		HdmiWindow,
		HdmiFullscreen,
		EndPresentationButKeepConnectionsAlive,
		EndPresentationAndDisconnectEveryone,
		DisconnectMyDeviceFromSession,
		ApplicationWindow,
		Full_Screen_Webshare,
		LocalClientAirplay,
		MUTE_ALL_AUDIO,
		Group_Image,
		Group_Video,
		Group_Album,
	}
}
