/*
 * Writes log records to rotating text files in a logs folder under the app's private files
 * directory. The constructor captures the app version and date formats. Init then creates the
 * folder, prunes old log files and opens an appending writer on a new timestamped file, whose
 * first line records its creation. WriteLog appends and flushes each record and now and then
 * checks the file size. Past one megabyte, it closes the file with an end marker, prunes again and
 * starts a new one. Dispose closes the current file only when logging is marked as started.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Telephony;
using Android.Net;
using Android.Provider;
using Android.Text;
using Android.Util;

using Java.IO;
using Java.Text;
using Java.Util;
using Java.Util.Concurrent;
using Java.Util.Concurrent.Locks;
using Android;
using Java.Lang;

namespace Sharelink.Plugin.Utility
{
    /// <summary>
    /// Log file writer
    /// </summary>
    public class LogWriter : IDisposable
    {
        private SimpleDateFormat _dateFormatForLog;

        private const string logcat_tag = "ShareLinkPro";
        private const string log_dir_name = "logs";
        /// <summary>
        /// Rotation threshold in bytes. The size is checked only periodically, so a file can grow
        /// somewhat past this before it rotates.
        /// </summary>
        private const int max_log_file_size = 1048576; // 1mb
        /// <summary>
        /// With the pruning formula in DeleteOldFile, at most this many log files remain once a new
        /// file is created.
        /// </summary>
        private const int max_log_files = 5;
        private const string log_file_prefix = "SLP_Log_";

        /// <summary>
        /// Static and overwritten by every constructor. GetFileNameTag is static and reads these
        /// fields, so a LogWriter must have been built before it is called.
        /// </summary>
        private static SimpleDateFormat _dateFormatForFileName;
        private static string _appVersion;
        private const int size_check_frequency = 100;

        private int _tmpLogRecCount;

        // These are the objects written to
        private Java.IO.File _logFileDir;
        private Java.IO.File _currLogFile;
        private FileWriter _currFileWriter;

        public LogWriter()
        {
            // VersionName and VersionCode are joined with a dot, so 1.4 and 27 become 1.4.27; this
            // string ends each file name.
            var packageInfo = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, PackageInfoFlags.Activities);
            _appVersion = packageInfo.VersionName + "." + packageInfo.VersionCode;
            _dateFormatForFileName = new SimpleDateFormat("yyyyMMdd_HHmmss");
            _dateFormatForLog = new SimpleDateFormat("dd_HHmmss.SSS");

            Init();
        }

        private bool Init()
        {
            _logFileDir = CheckAndCreateSubDirInFilesDir(log_dir_name);
            if (_logFileDir == null)
            {
                return false;
            }

            DeleteOldFile(_logFileDir);

            if (!CreateLogWriter())
            {
                return false;
            }

            return true;
        }

        public void WriteLog(string logRecords)
        {
            // A missing writer, after a failed setup or after rotation or disposal cleared it,
            // triggers Init again. If that also fails, the record goes to logcat instead.
            if (null == _currFileWriter)
            {
                if (!Init())
                {
                    Log.Error(logcat_tag, logRecords);
                    return;
                }
            }

            // This check comes after Init, so a null or empty record can still create the file;
            // otherwise such records are ignored.
            if (logRecords == null || logRecords == "")
            {
                return;
            }

            _currFileWriter.Append(logRecords);
            // Flushing after every record pushes each line to the file right away instead of
            // holding it in the writer's buffer.
            _currFileWriter.Flush();

            _tmpLogRecCount++;
            // The counter rises twice per call, so the values compared are 1, 3, 5 and so on. The
            // value exceeds 100 on the 51st call after a reset, and that call runs the size check.
            if ((_tmpLogRecCount++) > size_check_frequency)
            {
                _tmpLogRecCount = 0;

                if (_currLogFile.Length() > max_log_file_size)
                {
                    // The order matters: close the old file with its end marker, prune so the new
                    // file fits under the limit, then open the next file.
                    CompleteWithCurrentLogWriter();
                    DeleteOldFile(_logFileDir);
                    CreateLogWriter();
                }
            }
        }

        public string GetEndOfFileRecord()
        {
            return _dateFormatForLog.Format(new Date()) + " *****  End of ShareLink Pro Log file *****\n";
        }

        public string GetSentFileRecord()
        {
            return _dateFormatForLog.Format(new Date()) + " *****  Sent ShareLink Pro Log file *****\n";
        }

        private void CompleteWithCurrentLogWriter()
        {
            if (_currFileWriter != null)
            {
                _currFileWriter.Append(GetEndOfFileRecord());
                _currFileWriter.Close();
                _currFileWriter.Dispose();
                _currFileWriter = null;
            }

            if (_currLogFile != null)
            {
                _currLogFile.Dispose();
                _currLogFile = null;
            }
        }

        private void DeleteOldFile(Java.IO.File logDir)
        {
            try
            {
                // ListFiles returns null when the folder cannot be listed; both null and empty
                // mean there is nothing to prune.
                Java.IO.File[] allFiles = logDir.ListFiles();
                if (allFiles == null || allFiles.Length == 0)
                {
                    return;
                }

                Java.IO.File oldestFile = null;
                Date tsOldest = null;

                int logFileCount = 0;

                for (int unused = 0; unused < allFiles.Length; unused++)
                {
                    Java.IO.File nextFile = allFiles[unused];
                    // Only files whose names contain the log prefix are counted, so other files in
                    // the folder are never deleted.
                    if (nextFile.IsFile && nextFile.Name.Contains(log_file_prefix))
                    {
                        logFileCount++;
                        if (oldestFile == null)
                        {
                            oldestFile = nextFile;
                            tsOldest = new Date(oldestFile.LastModified());
                        }
                        else
                        {
                            Date tsThisFile = new Date(nextFile.LastModified());
                            if (tsThisFile.CompareTo(tsOldest) < 0)
                            {
                                oldestFile = nextFile;
                                tsOldest = tsThisFile;
                            }
                        }
                    }
                }

                // This leaves room for the file about to be created. With 6 log files, the value
                // is 2: the oldest is deleted, the recursion recounts 5, deletes again and stops
                // at 4.
                int numFilesToDelete = logFileCount - max_log_files + 1;
                if (numFilesToDelete > 0)
                {
                    // A failed delete logs a warning and stops pruning, so more files than the
                    // limit may remain.
                    if (!oldestFile.Delete())
                    {
                        Log.Warn(logcat_tag, "Failed to delete the log file with oldest timestamp");
                    }
                    else if ((numFilesToDelete--) > 0)
                    {
                        // Each recursion lists the folder again and recomputes the count.
                        DeleteOldFile(logDir);
                    }
                }
            }
            catch (Java.Lang.SecurityException jse)
            {
                Log.Info(logcat_tag, "Faile to delete the log file with oldest timestamp");
                Log.Warn(logcat_tag, jse.Message + "\n" + jse.StackTrace);
            }
            catch (Java.Lang.NullPointerException jne)
            {
                Log.Info(logcat_tag, "Failed to delete the log file with oldest timestamp");
                Log.Warn(logcat_tag, jne.Message + "\n" + jne.StackTrace);
            }
        }

        private bool CreateLogWriter()
        {
            string fileName;
            if (!CreateLogFile(out fileName))
            {
                return false;
            }

            // The true flag opens the file in append mode, so two names made within the same
            // second share one file.
            _currFileWriter = new FileWriter(_currLogFile, true);
            var now = _dateFormatForLog.Format(new Date());
            string logRecords = now + " ***** Created ShareLink Pro Log File: " + fileName + " *****\n";

            // The header goes through WriteLog, which now finds a writer and appends the header
            // without calling Init again.
            WriteLog(logRecords);

            return (_currFileWriter != null);
        }

        private bool CreateLogFile(out string fileName)
        {
            fileName = "";
            _logFileDir = CheckAndCreateSubDirInFilesDir(log_dir_name);
            if (_logFileDir == null)
            {
                return false;
            }

            fileName = GetFileNameTag() + ".txt";
            // Constructing a File only names the path; the FileWriter creates the file when it
            // opens.
            _currLogFile = new Java.IO.File(_logFileDir, fileName);
            return (_currLogFile != null);
        }

        internal static Java.IO.File CheckAndCreateSubDirInFilesDir(string dirName)
        {
            Java.IO.File appFolder;
            appFolder = new Java.IO.File(Application.Context.FilesDir, dirName);
            if (appFolder == null)
            {
                Log.Warn(logcat_tag, "DroidDebugOutputLoggerBase.CreateAppFolder(): Failed to create File for Folder: " + dirName);
                return null;
            }
            if (!appFolder.Exists())
            {
                // The result of Mkdirs is not used; IsDirectory afterwards decides whether the
                // folder exists.
                appFolder.Mkdirs();
                if (!appFolder.IsDirectory)
                {
                    appFolder.Delete();
                    appFolder.Dispose();
                    Log.Warn(logcat_tag, "DroidDebugOutputLoggerBase.CreateAppFolder(): Failed to make Folder " + dirName + " from File.");
                    return null;
                }
            }
            return appFolder;
        }

        public static string GetFileNameTag()
        {
            // The name is the prefix, then a yyyyMMdd_HHmmss timestamp, an underscore, and the app
            // version.
            return log_file_prefix +
                    _dateFormatForFileName.Format(new Date()) +
                    "_" +
                    _appVersion;
        }

        private void DisposeExec()
        {
            lock (this)
            {
                // Same check as the logger's: if logging never started, the current file is left
                // open.
                if (!Data.Abstractions.Settings.Current.IsLoggingStarted)
                {
                    return;
                }

                CompleteWithCurrentLogWriter();

                if (_logFileDir != null)
                {
                    _logFileDir.Dispose();
                    _logFileDir = null;
                }
            }
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    DisposeExec();
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
