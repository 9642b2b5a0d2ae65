/*
 * A content stream that also carries an async URI template string.
 */
namespace Sharelink.Data.Abstractions.Model
{
	public interface IWebRtcContentStream : IContentStream
	{
		string AsyncUriTemplate { get; set; }
	}
}
