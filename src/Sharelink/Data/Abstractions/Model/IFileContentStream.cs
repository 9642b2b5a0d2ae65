/*
 * A content stream that also carries the file name it has on the box.
 */
namespace Sharelink.Data.Abstractions.Model
{
	public interface IFileContentStream : IContentStream
	{
		string FileNameOnBox { get; set; }
	}
}
