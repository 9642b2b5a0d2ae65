/*
 * Stream type with a single member, audio_video, equal to 0.
 */
namespace Sharelink.Data.Abstractions.Model
{
	public enum StreamType
	{
		audio_video = 0
	}
}
