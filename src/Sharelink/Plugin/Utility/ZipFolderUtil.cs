/*
 * Packs the app's log folder into one zip archive. The constructor caches the app version and a
 * timestamp format. CreateLogZipArchive finds the existing logs folder, gets or creates the
 * archive folder, empties it and calls ZipFolder. ZipFolder walks the logs folder recursively,
 * storing each file under its relative path. Failures come back as null or false, not exceptions.
 */
using Android.App;
using System;

using Java.IO;
using Java.Util.Zip;
using Java.Text;
using System.IO;
using File = Java.IO.File;

namespace Sharelink.Plugin.Utility
{
    sealed class ZipFolderUtil
    {
        internal const string logcat_tag = "ShareLinkPro";
        internal const string log_dir_name = "logs";
        internal const string log_zip_dir_name = "slp_log_arch";
        internal const string log_file_prefix = "SLP_Log_";

        /// <summary>
        /// Static, so each construction overwrites the version text shared by all instances;
        /// version name "2.1" with version code 57 gives "2.1.57".
        /// </summary>
        static string AppVersion;

        File _logZipFileDir;
        File _logFileDir;
        SimpleDateFormat _dateFormatForFileName;
        internal static bool _isWritingLogFileEnabled = false;

        internal ZipFolderUtil()
        {
            lock (this)
            {
                Android.Content.PM.PackageInfo info = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, Android.Content.PM.PackageInfoFlags.MetaData);
                AppVersion = info.VersionName + "." + info.VersionCode.ToString();

                // File names use this pattern, from year down to seconds.
                _dateFormatForFileName = new SimpleDateFormat("yyyyMMdd_HHmmss");
            }
        }

        internal File CreateLogZipArchive()
        {
            lock (this)
            {
                // The logs folder is only looked up, never created; if it is absent there is
                // nothing to zip and null is returned.
                _logFileDir = GetAppFolder(log_dir_name);
                if (_logFileDir == null)
                    return null;
                // The archive folder is created on demand by LogWriter; a null from it also stops
                // the work.
                _logZipFileDir = LogWriter.CheckAndCreateSubDirInFilesDir(log_zip_dir_name);
                if (_logZipFileDir == null)
                    return null;

                // Delete old log files.
                foreach (File f in _logZipFileDir.ListFiles())
                {
                    f.Delete();
                }

                // The name is log_file_prefix, the timestamp, an underscore and AppVersion, then
                // ".zip"; null comes back if zipping fails.
                File zpFile = new File(_logZipFileDir, GetFileNameTag() + ".zip");
                if (ZipFolder(_logFileDir, zpFile))
                    return zpFile;
                return null;
            }
        }

        private string GetFileNameTag()
        {
            return log_file_prefix + _dateFormatForFileName.Format(new Java.Util.Date()) + "_" + AppVersion;
        }

        private File CheckAndCreateAppFolder(string dirName)
        {
            File dir = new File(Application.Context.FilesDir, dirName);
            if (dir == null)
            {
                Android.Util.Log.Warn(logcat_tag, "ZipFolderUtil.CheckAndCreateAppFolder(): Failed to create File for Folder: " + dirName);
                return null;
            }

            if (!dir.IsDirectory)
            {
                dir.Mkdirs();
                if (!dir.IsDirectory)
                {
                    dir.Delete();
                    dir.Dispose();
                    Android.Util.Log.Warn(logcat_tag, "ZipFolderUtil.CheckAndCreateAppFolder(): Failed to make Folder " + dirName + " from File.");
                    return null;
                }
            }
            return dir;
        }

        /// <summary>
        /// Returns the folder only if it already exists as a directory; it never creates anything.
        /// </summary>
        private File GetAppFolder(string dirName)
        {
            File dir = new File(Application.Context.FilesDir, dirName);
            if (dir == null)
                return null;
            if ((dir.Exists()) && dir.IsDirectory)
                return dir;
            return null;
        }

        internal bool ZipFolder(File toZipFolder, File resZipFile)
        {
            lock (this)
            {
                FileStream dest = null;
                ZipOutputStream outZipStream = null;
                try
                {
                    dest = new FileStream(resZipFile.Path, FileMode.Create, FileAccess.Write);
                    outZipStream = new ZipOutputStream(dest);
                    // Passing the folder's path length lets each entry name drop the folder
                    // prefix.
                    zipSubFolder(outZipStream, toZipFolder, toZipFolder.Path.Length);
                    // The zip stream is closed before the file stream so the zip's central
                    // directory reaches the file.
                    outZipStream.Flush();
                    outZipStream.Close();
                    dest.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    Android.Util.Log.Warn(logcat_tag, "ZipFolderUtil.ZipFolder() Faild. " + ex.Message + "\n" + ex.StackTrace);
                    // On failure both streams are closed and false is returned, which
                    // CreateLogZipArchive turns into null.
                    if (outZipStream != null)
                    {
                        outZipStream.Close();
                        outZipStream.Dispose();
                        outZipStream = null;
                    }
                    if (dest != null)
                    {
                        dest.Close();
                        dest.Dispose();
                        dest = null;
                    }
                    if (resZipFile != null)
                    {
                        resZipFile.Dispose();
                        resZipFile = null;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Only files become entries. Subfolders are walked, so their names appear only inside file
        /// paths and an empty subfolder leaves no trace.
        /// </summary>
        private static void zipSubFolder(ZipOutputStream outStream, File folder, int basePathLength)
        {
            File[] fileList = folder.ListFiles();
            BufferedInputStream inStream = null;
            foreach (File file in fileList)
            {
                if (file.IsDirectory)
                {
                    zipSubFolder(outStream, file, basePathLength);
                }
                else
                {
                    byte[] data = new byte[2048];
                    string fullPath = file.Path;
                    // The +1 skips the separator: with folder "/f/logs" (length 7), file
                    // "/f/logs/a/b.txt" becomes entry "a/b.txt".
                    string relativePath = fullPath.Substring(basePathLength + 1);
                    inStream = new BufferedInputStream(new FileStream(fullPath, FileMode.Open, FileAccess.Read), 2048);
                    ZipEntry entry = new ZipEntry(relativePath);
                    entry.Time = file.LastModified();
                    outStream.PutNextEntry(entry);
                    int count;
                    // Copies 2048-byte chunks until Read returns -1, Java's end-of-stream value;
                    // the last chunk may be shorter.
                    while ((count = inStream.Read(data, 0, 2048)) != -1)
                    {
                        outStream.Write(data, 0, count);
                    }
                    inStream.Close();
                    outStream.CloseEntry();
                }
            }
        }
    }
}
