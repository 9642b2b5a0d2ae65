/*
 * Common shape of a shared content stream: ids for the stream, connection and ports, plus approval
 * and mute flags.
 */
namespace Sharelink.Data.Abstractions.Model
{
	public interface IContentStream
	{
		int StreamId { get; set; }

		int ConnectionId { get; set; }

		int AudioPortId { get; set; }

		int VideoPortId { get; set; }

		bool IsApproved { get; set; }

		bool IsAudioMuted { get; set; }

		StreamType StreamType { get; set; }

		/// <summary>
		/// Returns whether the JSON text filled in this stream.
		/// </summary>
		bool InitializeUsingJson(string parsedJson);
	}
}
