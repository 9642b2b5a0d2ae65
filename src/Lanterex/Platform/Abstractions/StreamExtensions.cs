using System.IO;
using System.Text;

namespace Lanterex.Platform.Abstractions
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the stream from its current position to the end.
        /// </summary>
        public static byte[] ToArray(this Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public static byte[] GetBytes(this string text) => Encoding.UTF8.GetBytes(text);
    }
}
