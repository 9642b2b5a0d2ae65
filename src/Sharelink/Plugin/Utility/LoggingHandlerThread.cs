/*
 * Runs a single background HandlerThread that serves as the logging queue. Initialize starts it
 * once, and its looper then builds a LoggingHandler. QueueMessage posts typed messages carrying
 * log text to that handler. Callers reach the one instance through LoggerThread.
 */
using Android.Text;
using Android.OS;
using Android.Util;
using Settings = Sharelink.Data.Abstractions.Settings;

namespace Sharelink.Plugin.Utility
{
    public class LoggingHandlerThread : HandlerThread
    {
        private const string logcat_tag = "SLP1K.LoggingHandlerThread";
        private static LoggingHandlerThread _loggerHandlerThread;
        private LoggingHandler _loggingHandler;

        private LoggingHandlerThread(string name, int priority) : base(name, priority)
        {
        }

        public static void Initialize()
        {
            if (null == _loggerHandlerThread)
            {
                _loggerHandlerThread = new LoggingHandlerThread("_loggerHandlerThread",
                                                                (int)ThreadPriority.Background);
                _loggerHandlerThread.Start();
                // Gives the new thread time to reach OnLooperPrepared and create the handler.
                // Messages queued before that point are dropped by QueueMessage.
                Java.Lang.Thread.Sleep(50);
            }
        }

        public static LoggingHandlerThread LoggerThread
        {
            get
            {
                if (null == _loggerHandlerThread)
                {
                    // Logs the problem but still returns null, so callers that run before
                    // Initialize get no instance.
                    Log.Error(logcat_tag, "_loggerHandlerThread == null");
                }
                return _loggerHandlerThread;
            }
        }

        protected override void OnLooperPrepared()
        {
            base.OnLooperPrepared();
            _loggingHandler = new LoggingHandler(Looper);
        }

        public void QueueMessage(int msgType, string logRecords)
        {
            var message = Message.Obtain();
            message.What = msgType;
            message.Obj = logRecords;

            // If the handler does not exist yet, the message is silently discarded.
            if (null != _loggingHandler)
            {
                _loggingHandler.SendMessage(message);
            }
        }
    }
}
