/*
 * Handles log messages on the logging thread's looper and forwards each to a LogWriter it owns. A
 * save message appends the record, and a sent message appends a sent marker. A stop message writes
 * its text, clears all pending messages and disposes the writer. Other message codes are ignored.
 */
using Android.OS;

namespace Sharelink.Plugin.Utility
{
    /// <summary>
    /// Thread-based Native Logging Handler
    /// </summary>
    internal class LoggingHandler : Handler
    {
        internal const int MSG_SAVE = -157; // Save into log file
        internal const int MSG_STOP = -903; // For Stop
        internal const int MSG_SENT = -745; // For Log Transfer

        private LogWriter _logWriter;

        internal LoggingHandler(Looper looper)
            : base(looper)
        {
            // The handler is built in OnLooperPrepared, so the log folder and first file are set
            // up on the logging thread.
            _logWriter = new LogWriter();
        }

        public override void HandleMessage(Message msg)
        {
            base.HandleMessage(msg);

            switch (msg.What)
            {
                case MSG_STOP:
                    _logWriter.WriteLog((string)msg.Obj);

                    // Clears every message queued behind the stop, so later records go unwritten.
                    this.RemoveCallbacksAndMessages(null);
                    _logWriter.Dispose();
                    break;

                case MSG_SENT:
                    _logWriter.WriteLog(_logWriter.GetSentFileRecord());
                    break;

                case MSG_SAVE:
                    _logWriter.WriteLog((string)msg.Obj);
                    break;
            }
        }
    }
}
