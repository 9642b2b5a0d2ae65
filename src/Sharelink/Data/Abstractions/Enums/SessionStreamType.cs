/*
 * Lists stream content kinds. audio_video is 0 and is therefore the default.
 */
namespace Sharelink.Data.Abstractions.Enums
{
	public enum SessionStreamType
	{
		audio_video = 0,
		audio,
		video,
		data
	}
}
