/*
 * A process-wide crash hook, shared through a lazily created singleton. Both the Java
 * uncaught-exception path and the managed OnException path log the exception's message and stack
 * trace through the utility's debug logger, then dispose that logger. The Java path then passes
 * the exception to DefaultHandler, or exits with code 1 if none is set. The managed path always
 * exits with code 1.
 */
using System;
using Java.Lang;
using Android.Runtime;

using Sharelink.Plugin.Abstractions.Utility;

namespace Sharelink.Plugin.Utility
{
    public class SlpExceptionHandler : Java.Lang.Object, Thread.IUncaughtExceptionHandler
    {
        private static SlpExceptionHandler _slpExceptionHandler;
        private Thread.IUncaughtExceptionHandler _defaultHandler;

        private SlpExceptionHandler()
        { }

        public static SlpExceptionHandler ExceptionHandler
        {
            get
            {
                if (null == _slpExceptionHandler)
                {
                    _slpExceptionHandler = new SlpExceptionHandler();
                }
                return _slpExceptionHandler;
            }
        }

        /// <summary>
        /// Whatever handler is stored here receives each Java uncaught exception after it has been
        /// logged.
        /// </summary>
        public Thread.IUncaughtExceptionHandler DefaultHandler
        {
            get { return _defaultHandler; }
            set { _defaultHandler = value; }
        }

        #region Thread.IUncaughtExceptionHandler
        public void UncaughtException(Thread t, Throwable e)
        {
            var logRecords = e.Message + "\n" + e.StackTrace + "\n";
            try
            {
                CrossUtility.Current.DebugLogger.Error(logRecords);
                // Disposing the logger here stops the logging thread before the process is handed
                // off or ended.
                CrossUtility.Current.DebugLogger.Dispose();
            }
            catch (Java.Lang.Exception jex)
            {
                jex.PrintStackTrace();
            }
            catch (System.Exception sex)
            {
                // Returning from a catch still runs the finally block, so the exception is passed
                // on or the process ends either way.
                return;
            }
            finally
            {
                if (null != _defaultHandler)
                {
                    _defaultHandler.UncaughtException(t, e);
                }
                else
                {
                    // With no handler to pass the exception to, the process ends with status 1.
                    Java.Lang.JavaSystem.Exit(1);
                }
            }
        }
        #endregion

        #region UnhandledExceptionHandler
        public void OnException(object obj, System.Exception e)
        {
            var logRecords = e.Message + "\n" + e.StackTrace + "\n";
            try
            {
                CrossUtility.Current.DebugLogger.Error(logRecords);
                CrossUtility.Current.DebugLogger.Dispose();
            }
            catch (Java.Lang.Exception jex)
            {
                jex.PrintStackTrace();
            }
            catch (System.Exception sex)
            {
                return;
            }
            finally
            {
                // The process always ends here, even when logging threw.
                Java.Lang.JavaSystem.Exit(1);
            }
        }
        #endregion

        #region IDisposable Support
        private bool disposedValue = false;

        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The flag is set first, so a repeated Dispose does nothing.
                disposedValue = true;
                if (disposing)
                {
                    _defaultHandler = null;
                }
            }
        }

        public new void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
