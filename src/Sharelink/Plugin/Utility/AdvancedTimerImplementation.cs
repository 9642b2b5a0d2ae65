using System;
using System.Timers;

using Sharelink.Data.Abstractions.Utility;

namespace Sharelink.Plugin.Utility
{
    /// <summary>
    /// AdvancedTimer interface Android implementation class. 
    /// 
    /// This is a wrapper around the System.Timers.Timer implementation.
    /// </summary>
    public class AdvancedTimerImplementation : IAdvancedTimer, IDisposable
    {
        /// <summary>
        /// Null whenever the timer is stopped; Start builds a new one and Stop or Close throws it
        /// away.
        /// </summary>
        private Timer _timer;
        private bool _autoReset;
        /// <summary>
        /// Used only until Initialize sets Interval; Start's default then sets it to 5000.
        /// </summary>
        private double _interval = 3000;

        private ElapsedTimeEventHandler _elapsedTime;
        /// <summary>
        /// Elapseds the time.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        protected void OnElapsedTime(object sender, ElapsedTimeEventArgs e)
        {
            // Raised on a thread-pool thread from System.Timers.Timer, so handlers must marshal to
            // the UI thread themselves.
            _elapsedTime?.Invoke(this, e);
        }
        /// <summary>
        /// Occurs when elapsed.
        /// </summary>
        public event ElapsedTimeEventHandler Elapsed
        {
            add
            {
                _elapsedTime += value;
            }
            remove
            {
                _elapsedTime -= value;
            }
        }
        /// <summary>
        /// Unintializes the timer. This clears any events and cleans up any underlying memory being used by the timer.
        /// </summary>
        private void Uninitialize()
        {
            if (null != _timer)
            {
                _timer.Stop();
                _timer.Enabled = false;
                // The handler is detached before Dispose so a tick already queued cannot reach a
                // discarded timer.
                _timer.Elapsed -= OnElapsed;
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Initializes the timer.
        /// </summary>
        /// <param name="interval">Interval.</param>
        /// <param name="autoReset">If set to <c>true</c> auto reset.</param>
        private void Initialize(double interval, bool autoReset)
        {
            //Free anything previously in use before creating it again
            Uninitialize();

            //Create our new timer and set its properties
            _timer = new Timer(interval);
            _timer.Elapsed += OnElapsed;

            // Set after the timer exists so these setters push the values onto it as well as into
            // the fields.
            Interval = interval;
            AutoReset = autoReset;
        }
        /// <summary>
        /// Raises the <see cref="Elapsed"/> event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void OnElapsed(object sender, ElapsedEventArgs e)
        {
            OnElapsedTime(this, new ElapsedTimeEventArgs(e.SignalTime));
        }
        /// <summary>
        /// Close this instance. This will stop the Timer and unintialize the underlying Timer.
        /// </summary>
        public void Close()
        {
            Uninitialize();
        }
        /// <summary>
        /// Start the specified Interval and autoReset.
        /// </summary>
        /// <param name="interval">Interval.</param>
        /// <param name="autoReset">If set to <c>true</c> auto reset.</param>
        public void Start(double interval = 5000, bool autoReset = true)
        {
            // Interval and autoReset apply only when no timer exists; on an already running timer,
            // the new values are ignored.
            if (null == _timer)
            {
                Initialize(interval, autoReset);
            }

            // A second Start on a running timer does nothing and does not restart the countdown.
            if (!_timer.Enabled)
            {
                _timer.Enabled = true;
                _timer.Start();
            }
        }
        /// <summary>
        /// Stop this instance. This is a wrapper for the Close method.
        /// </summary>
        public void Stop()
        {
            // Stop disposes the timer instead of pausing it, so the next Start builds a fresh
            // timer with the arguments it is given.
            Close();
        }
        /// <summary>
        /// Gets a value indicating whether this <see cref="AdvancedTimerImplementation"/> auto reset.
        /// </summary>
        /// <value><c>true</c> if auto reset; otherwise, <c>false</c>.</value>
        public bool AutoReset
        {
            get { return _autoReset; }
            private set
            {
                _autoReset = value;
                if (null != _timer)
                {
                    _timer.AutoReset = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the interval.
        /// </summary>
        /// <value>The interval.</value>
        public double Interval
        {
            get { return _interval; }
            // May be changed while running; the new value goes to the live timer, and later reads
            // return it.
            set
            {
                _interval = value;
                if (null != _timer)
                {
                    _timer.Interval = value;
                }
            }
        }
        /// <summary>
        /// Gets a value indicating whether this <see cref="AdvancedTimerImplementation"/> enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get
            {
                // A stopped or never-started timer reports false, as the timer object does not
                // exist.
                if (null == _timer)
                {
                    return false;
                }
                return _timer.Enabled;
            }
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Guards against running Close twice when Dispose is called more than once.
            if (!disposedValue)
            {
                if (disposing)
                {
                    Close();
                }

                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        /// <summary>
        /// Releases all resource used by the <see cref="AdvancedTimerImplementation"/> object.
        /// </summary>
        /// <remarks>Call <see cref="Dispose()"/> when you are finished using the
        /// <see cref="AdvancedTimerImplementation"/>. The <see cref="Dispose()"/> method leaves the
        /// <see cref="AdvancedTimerImplementation"/> in an unusable state. After calling
        /// <see cref="Dispose()"/>, you must release all references to the
        /// <see cref="AdvancedTimerImplementation"/> so the garbage collector can reclaim the memory that
        /// the <see cref="AdvancedTimerImplementation"/> was occupying.</remarks>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion
    }
}
