// Stand-in for Mono.Android: Java.Util (Date), Java.Util.Zip (ZipOutputStream, ZipEntry over
// System.IO.Compression) and Java.Text (SimpleDateFormat).
using System;
using System.IO;
using System.IO.Compression;

namespace Java.Util
{
    /// <summary>A moment as milliseconds since 1970 (UTC).</summary>
    public class Date : Java.Lang.Object
    {
        public Date() : this(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())
        {
        }

        public Date(long date)
        {
            Time = date;
        }

        public long Time { get; }

        public int CompareTo(Date anotherDate)
        {
            return Time.CompareTo(anotherDate.Time);
        }
    }
}

namespace Java.Util.Zip
{
    public class ZipEntry : Java.Lang.Object
    {
        public ZipEntry(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>Modification time in milliseconds since 1970 (UTC); -1 when not set.</summary>
        public long Time { get; set; } = -1;
    }

    /// <summary>Writes a zip archive to a stream; Close finishes the archive and closes the stream.</summary>
    public class ZipOutputStream : Java.Lang.Object
    {
        readonly Stream output;
        readonly ZipArchive archive;
        Stream entryStream;
        bool closed;

        public ZipOutputStream(Stream output)
        {
            this.output = output;
            archive = new ZipArchive(output, ZipArchiveMode.Create, true);
        }

        public void PutNextEntry(ZipEntry e)
        {
            CloseEntry();
            var entry = archive.CreateEntry(e.Name);
            if (e.Time >= 0)
            {
                entry.LastWriteTime = DateTimeOffset.FromUnixTimeMilliseconds(e.Time).ToLocalTime();
            }
            entryStream = entry.Open();
        }

        public void Write(byte[] b, int off, int len)
        {
            entryStream.Write(b, off, len);
        }

        public void CloseEntry()
        {
            if (entryStream != null)
            {
                entryStream.Dispose();
                entryStream = null;
            }
        }

        public void Flush()
        {
            entryStream?.Flush();
        }

        public void Close()
        {
            if (closed)
            {
                return;
            }
            closed = true;
            CloseEntry();
            archive.Dispose();
            output.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }
    }
}

namespace Java.Text
{
    /// <summary>
    /// Formats dates in local time by a Java pattern of the letters y, M, d, H, m, s and S
    /// (other characters are copied).
    /// </summary>
    public class SimpleDateFormat : Java.Lang.Object
    {
        readonly string format;

        public SimpleDateFormat(string pattern)
        {
            var builder = new System.Text.StringBuilder();
            foreach (var c in pattern)
            {
                if (c == 'S')
                {
                    builder.Append('f');
                }
                else if ("yMdHms".IndexOf(c) >= 0)
                {
                    builder.Append(c);
                }
                else
                {
                    builder.Append('\\').Append(c);
                }
            }
            format = builder.ToString();
        }

        public string Format(Java.Util.Date date)
        {
            var local = DateTimeOffset.FromUnixTimeMilliseconds(date.Time).ToLocalTime();
            return local.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
