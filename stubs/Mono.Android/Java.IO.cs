// Stand-in for Mono.Android: Java.IO (File, FileOutputStream, FileWriter, BufferedInputStream,
// IOException) over System.IO.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;

        public File(string pathname)
        {
            path = pathname;
        }

        public File(File parent, string child)
        {
            path = System.IO.Path.Combine(parent.Path, child);
        }

        public string Path
        {
            get { return path; }
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(path); }
        }

        public bool IsDirectory
        {
            get { return Directory.Exists(path); }
        }

        public bool IsFile
        {
            get { return System.IO.File.Exists(path); }
        }

        public bool Exists()
        {
            return IsFile || IsDirectory;
        }

        public bool Mkdirs()
        {
            if (Exists())
            {
                return false;
            }
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>A folder is deleted only when it is empty.</summary>
        public bool Delete()
        {
            try
            {
                if (IsFile)
                {
                    System.IO.File.Delete(path);
                    return true;
                }
                if (IsDirectory)
                {
                    Directory.Delete(path, false);
                    return true;
                }
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        /// <summary>Null when this is not a folder.</summary>
        public File[] ListFiles()
        {
            if (!IsDirectory)
            {
                return null;
            }
            return Directory.GetFileSystemEntries(path).Select(p => new File(p)).ToArray();
        }

        /// <summary>Milliseconds since 1970 (UTC); 0 when the file does not exist.</summary>
        public long LastModified()
        {
            if (!Exists())
            {
                return 0;
            }
            return new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds();
        }

        public long Length()
        {
            return IsFile ? new FileInfo(path).Length : 0;
        }

        public override string ToString()
        {
            return path;
        }
    }

    public class FileOutputStream : Java.Lang.Object
    {
        readonly FileStream stream;

        public FileOutputStream(File file)
        {
            // Failures arrive as System.IO exceptions such as DirectoryNotFoundException or
            // UnauthorizedAccessException, not as Java.IO.IOException, so code that catches only
            // Java.IO.IOException will not catch them here.
            stream = new FileStream(file.Path, FileMode.Create, FileAccess.Write);
        }

        public void Write(byte[] buffer)
        {
            stream.Write(buffer, 0, buffer.Length);
        }

        public void Close()
        {
            stream.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                stream.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>Writes UTF-8 text to a file, appending when asked.</summary>
    public class FileWriter : Java.Lang.Object
    {
        readonly StreamWriter writer;

        public FileWriter(File file, bool append)
        {
            // A missing folder or a denied file throws a System.IO exception rather than
            // Java.IO.IOException. The writes and flushes below behave the same way.
            writer = new StreamWriter(file.Path, append, new UTF8Encoding(false));
        }

        public FileWriter Append(string csq)
        {
            writer.Write(csq);
            return this;
        }

        public void Flush()
        {
            writer.Flush();
        }

        public void Close()
        {
            writer.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                writer.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class BufferedInputStream : Java.Lang.Object
    {
        readonly BufferedStream stream;

        public BufferedInputStream(Stream input, int size)
        {
            stream = new BufferedStream(input, size);
        }

        /// <summary>Returns -1 at the end of the stream.</summary>
        public int Read(byte[] b, int off, int len)
        {
            int count = stream.Read(b, off, len);
            return count == 0 && len > 0 ? -1 : count;
        }

        public void Close()
        {
            stream.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                stream.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException()
        {
        }

        public IOException(string message) : base(message)
        {
        }
    }
}
