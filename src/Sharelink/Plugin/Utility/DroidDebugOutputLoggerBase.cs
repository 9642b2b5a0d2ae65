/*
 * Implements ILogger by formatting each record with a timestamp, the caller's member name and its
 * line. Each record then goes either to logcat or to the background logging thread, depending on
 * whether the settings report logging as started. The public Error and Trace calls return at once.
 * Each starts a thread-pool task that locks this instance and calls WriteLog, so records are
 * written one at a time, though not necessarily in call order. SendLogZipArchive and Dispose send
 * the same logging thread a sent or stop message before packaging the files or shutting the thread
 * down.
 */
using System;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Telephony;
using Android.Net;
using Android.Provider;
using Android.Text;
using Android.Util;

using Java.Text;
using Java.Util;

using Newtonsoft.Json;

using Sharelink.Data.Abstractions;
using Sharelink.Plugin.Abstractions.Utility;

namespace Sharelink.Plugin.Utility
{
    public class DroidDebugOutputLoggerBase : ILogger
    {
        internal const bool is_debug_build = false;
        internal const string logcat_tag = "ShareLinkPro";
        /// <summary>
        /// Used only in WriteLogExec, which is reached under the lock on this instance.
        /// </summary>
        private SimpleDateFormat _dateFormatForLog;

        public DroidDebugOutputLoggerBase()
        {
            lock (this)
            {
                // The pattern gives day of month, time and milliseconds, for example
                // 07_142305.118.
                _dateFormatForLog = new SimpleDateFormat("dd_HHmmss.SSS");
            }
        }

        public virtual void Error(Exception e, [System.Runtime.CompilerServices.CallerMemberNameAttribute] string memberName = "",
            [System.Runtime.CompilerServices.CallerFilePathAttribute] string filePath = "",
            [System.Runtime.CompilerServices.CallerLineNumberAttribute] int lineNumber = 0)
        {
            // Not awaited, so the call returns before the record is written.
            ErrorAsync(e, memberName, filePath, lineNumber);
        }

        public virtual void Error(string message, [System.Runtime.CompilerServices.CallerMemberNameAttribute] string memberName = "",
            [System.Runtime.CompilerServices.CallerFilePathAttribute] string filePath = "",
            [System.Runtime.CompilerServices.CallerLineNumberAttribute] int lineNumber = 0)
        {
            ErrorAsync(message, memberName, filePath, lineNumber);
        }

        public virtual void Trace(Data.Abstractions.Enums.LogLevel lvl, string message, [System.Runtime.CompilerServices.CallerMemberNameAttribute] string memberName = "",
            [System.Runtime.CompilerServices.CallerFilePathAttribute] string filePath = "",
            [System.Runtime.CompilerServices.CallerLineNumberAttribute] int lineNumber = 0)
        {
            TraceAsync(lvl, message, memberName, filePath, lineNumber);
        }

        public void SetWritingLogFileEnabled(bool isWritingLogFileEnabled)
        {
        }

        private void DisposeExec()
        {
            lock (this)
            {
                if (!Data.Abstractions.Settings.Current.IsLoggingStarted)
                {
                    return;
                }

                // The stop message carries no text. The handler then clears its queue and disposes
                // its log writer.
                LoggingHandlerThread.LoggerThread.QueueMessage(LoggingHandler.MSG_STOP, null);

                // Quit drops messages not yet delivered, so the short sleep gives the handler a
                // chance to process the stop message first.
                Java.Lang.Thread.Sleep(50);

                LoggingHandlerThread.LoggerThread.Quit();
                LoggingHandlerThread.LoggerThread.Interrupt();
            }
        }

        public void SendLogZipArchive()
        {
            lock (this)
            {
                // The sent marker is queued, then the brief sleep lets the handler append it to
                // the current file before the folder is zipped.
                LoggingHandlerThread.LoggerThread.QueueMessage(LoggingHandler.MSG_SENT, null);

                Java.Lang.Thread.Sleep(10);

                LogFileEmailUtil logFile = new LogFileEmailUtil();
                logFile.SendLogZipArchive();
            }
        }

        private void WriteLog(Data.Abstractions.Enums.LogLevel lvl, string message,
            string memberName, string filePath, int lineNumber)
        {
            // filePath is dropped here; records name only the member and the line.
            WriteLogExec(lvl, message, memberName, lineNumber);
        }

        private void WriteLogExec(Data.Abstractions.Enums.LogLevel lvl, string message,
            string memberName, int lineNumber)
        {
            var now = _dateFormatForLog.Format(new Date());

            // Example record: "07_142305.118:Connect, Line:42, timeout" followed by a newline.
            string logRecords = string.Format("{0}:{1}, Line:{2}, {3}\n",
                now, memberName, lineNumber, message);

            // Critical, Debug, Info and Warning records are discarded, so only levels outside
            // these four, such as Error, reach logcat or the file.
            if (Data.Abstractions.Enums.LogLevel.Critical == lvl ||
                Data.Abstractions.Enums.LogLevel.Debug == lvl ||
                Data.Abstractions.Enums.LogLevel.Info == lvl ||
                Data.Abstractions.Enums.LogLevel.Warning == lvl)
                return;

            // Until logging is marked as started, records go to logcat at error priority; after
            // that they are queued for the log file.
            if (!Data.Abstractions.Settings.Current.IsLoggingStarted)
            {
                Log.Error(logcat_tag, logRecords);
            }
            else
            {
                LoggingHandlerThread.LoggerThread.QueueMessage(LoggingHandler.MSG_SAVE, logRecords);
            }
        }

        private async Task ErrorAsync(Exception e, string memberName, string filePath, int lineNumber)
        {
            await Task.Run(() =>
             {
                 lock (this)
                 {
                     // An exception is logged as its message followed by its stack trace.
                     string logRecords = e.Message + "\n" + e.StackTrace;
                     WriteLog(Data.Abstractions.Enums.LogLevel.Error, logRecords, memberName, filePath, lineNumber);
                 }
             });
        }

        private async Task ErrorAsync(string message, string memberName, string filePath, int lineNumber)
        {
            await Task.Run(() =>
                {
                    lock (this)
                    {
                        WriteLog(Data.Abstractions.Enums.LogLevel.Error, message, memberName, filePath, lineNumber);
                    }
                });
        }

        private async Task TraceAsync(Data.Abstractions.Enums.LogLevel lvl,
                string message, string memberName,
                string filePath, int lineNumber)
        {
            await Task.Run(() =>
            {
                // Each pool task takes this lock, which DisposeExec and SendLogZipArchive also
                // take, so queuing a record never interleaves with a stop or a send.
                lock (this)
                {
                    WriteLog(lvl, message, memberName, filePath, lineNumber);
                }
            });
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only an explicit Dispose stops the logging thread.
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
