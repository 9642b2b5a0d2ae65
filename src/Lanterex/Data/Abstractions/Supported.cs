using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lanterex.Data.Abstractions
{

    public static class Supported
    {
        public static class PartNumbers
        {
            /// <summary>
            /// Kept private so callers only read the list through All.
            /// </summary>
            static IList<string> Items = new List<string> { "12-3456-01", "60-1679-01" };

            /// <summary>
            /// Yields the stored part numbers in the order listed.
            /// </summary>
            public static IEnumerable<string> All => Items.AsEnumerable();
        }
        public static class Media
        {
            /// <summary>
            /// Builds a new array on every access, so a caller that changes its copy leaves the
            /// list for other callers untouched.
            /// </summary>
            public static string[] Audio => new string[] { "aac", "m1a", "m2a", "m4a", "mp1", "mp2", "mp3", "mpa", "mpeg", "wav" };

            public static string[] Image => new string[] { "bmp", "gif", "jpeg", "jpg", "png", "tif", "tiff" };

            /// <summary>
            /// Extensions are kept without the leading period because GetExtension strips it by
            /// default.
            /// </summary>
            public static string[] Video => new string[] {
                "264",  // .H.264
                "avi",  // .AVI
                "flv",  // .Adobe Flash Video
                "m2t",  // .MPEG-2
                "m2ts", // .MPEG-2 (.M2TS)
                "m4v",  // .MPEG-4
                "mkv",  // .Matroska Multimedia
                "mov",  // .QuickTime File Format
                "mp4",  // .MPEG-4
                "mpg",  // .MPEG
                "sdp",  // .SDP
                "ts",    // .MPEG-2
            };

            /// <summary>
            /// Gets the lower case extension of the given file name
            /// </summary>
            /// <param name="fileName">The name of the file being validated</param>
            /// <returns>Extension of file</returns>
            /// <exception cref="ArgumentNullException">Is thrown when fileName is null or empty</exception>
            public static string GetExtension(string fileName, bool removePeriod = true)
            {
                // An empty name is rejected the same way as null, also with ArgumentNullException.
                if (string.IsNullOrEmpty(fileName))
                {
                    throw new ArgumentNullException();
                }

                if (removePeriod)
                {
                    // Takes only the last path segment and lower-cases it, so "Dir/Clip.MP4" gives
                    // "mp4", and "file" with no extension gives an empty string.
                    return Path.GetExtension(Path.GetFileName(fileName)).ToLower().Replace(".", string.Empty);
                }
                else
                {
                    // Same as above but keeps the period, so "Clip.MP4" gives ".mp4".
                    return Path.GetExtension(Path.GetFileName(fileName)).ToLower();
                }
            }

            /// <summary>
            /// Determines file type based on file name extension and compares is to stored Lanterex supported media files
            /// </summary>
            /// <param name="fileName">The name of the file being validated</param>
            /// <returns>Boolean representing validity of file type</returns>
            /// <exception cref="ArgumentNullException">Is thrown when fileName is null or empty</exception>
            public static bool IsImage(string fileName)
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    throw new ArgumentNullException();
                }

                // Matches by suffix, so any extension ending in a listed entry counts. A name with
                // no extension never matches.
                return Image.Any(d => GetExtension(fileName).EndsWith(d.ToLower()));
            }

            /// <summary>
            /// Determines file type based on file name extension and compares is to stored Lanterex supported media files
            /// </summary>
            /// <param name="fileName">The name of the file being validated</param>
            /// <returns>Boolean representing validity of file type</returns>
            /// <exception cref="ArgumentNullException">Is thrown when fileName is null or empty</exception>
            public static bool IsVideo(string fileName)
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    throw new ArgumentNullException();
                }

                // Suffix match as in IsImage, so "m2ts" would pass through "ts" alone as well.
                return Video.Any(d => GetExtension(fileName).EndsWith(d.ToLower()));
            }
        }
    }

}
