/*
 * Extends ContentStream with FileNameOnBox, a plain get/set string that starts empty rather than
 * null and raises no notification.
 */
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Model;

namespace Sharelink.Infrastructure.Model
{
    class FileContentStream : ContentStream, IFileContentStream
    {
        /// <inheritdoc />
        public string FileNameOnBox
        {
            get { return _fileNameOnBox; }
            set { _fileNameOnBox = value; }
        }
        private string _fileNameOnBox = string.Empty;
    }
}
