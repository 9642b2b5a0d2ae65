// Stand-in for Mono.Android: Android.OS (Bundle, Build, IParcelable, Environment, and
// Looper/Handler/HandlerThread/Message with a real message queue run on a real thread).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool IsEmpty
        {
            get { return values.Count == 0; }
        }

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public string GetString(string key)
        {
            object value;
            return values.TryGetValue(key, out value) ? value as string : null;
        }

        public Java.Lang.Object GetParcelable(string key)
        {
            object value;
            return values.TryGetValue(key, out value) ? value as Java.Lang.Object : null;
        }

        internal void Put(string key, object value)
        {
            values[key] = value;
        }

        internal void PutAll(Bundle other)
        {
            foreach (var pair in other.values)
            {
                values[pair.Key] = pair.Value;
            }
        }
    }

    public interface IParcelable : Android.Runtime.IJavaObject
    {
    }

    public enum BuildVersionCodes
    {
        O = 26,
        P = 28,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in host claims Android 9.</summary>
            public static BuildVersionCodes SdkInt
            {
                get { return BuildVersionCodes.P; }
            }
        }
    }

    /// <summary>The phone's shared storage is the user's home folder.</summary>
    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";

        public static Java.IO.File ExternalStorageDirectory
        {
            get { return new Java.IO.File(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile)); }
        }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(ExternalStorageDirectory, type);
        }
    }

    public enum ThreadPriority
    {
        Default = 0,
        Background = 10,
    }

    public sealed class Message : Java.Lang.Object
    {
        public int What { get; set; }

        public Java.Lang.Object Obj { get; set; }

        internal Handler Target { get; set; }

        internal Action Callback { get; set; }

        internal long When { get; set; }

        public static Message Obtain()
        {
            return new Message();
        }
    }

    /// <summary>
    /// The queue of one looper: messages ordered by the time they are due (in milliseconds of a
    /// monotonic clock), equal times in the order they were sent. When no message is due, the idle
    /// handlers run once (again after the next message); one returning false is removed.
    /// </summary>
    public sealed class MessageQueue
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        readonly List<Message> messages = new List<Message>();
        readonly List<IIdleHandler> idleHandlers = new List<IIdleHandler>();
        bool quitting;

        internal MessageQueue()
        {
        }

        public interface IIdleHandler
        {
            bool QueueIdle();
        }

        public void AddIdleHandler(IIdleHandler handler)
        {
            lock (messages)
            {
                idleHandlers.Add(handler);
            }
        }

        public void RemoveIdleHandler(IIdleHandler handler)
        {
            lock (messages)
            {
                idleHandlers.Remove(handler);
            }
        }

        internal static long Now
        {
            get { return clock.ElapsedMilliseconds; }
        }

        internal bool Enqueue(Message msg, long when)
        {
            lock (messages)
            {
                if (quitting)
                {
                    return false;
                }
                msg.When = when;
                int index = messages.Count;
                while (index > 0 && messages[index - 1].When > when)
                {
                    index--;
                }
                messages.Insert(index, msg);
                Monitor.PulseAll(messages);
                return true;
            }
        }

        /// <summary>Blocks until a message is due; null once the queue has quit.</summary>
        internal Message Next()
        {
            bool idleRan = false;
            while (true)
            {
                IIdleHandler[] idle = null;
                lock (messages)
                {
                    if (quitting)
                    {
                        return null;
                    }
                    long wait = messages.Count > 0 ? messages[0].When - Now : -1;
                    if (messages.Count > 0 && wait <= 0)
                    {
                        var msg = messages[0];
                        messages.RemoveAt(0);
                        return msg;
                    }
                    if (!idleRan && idleHandlers.Count > 0)
                    {
                        idle = idleHandlers.ToArray();
                    }
                    else if (wait > 0)
                    {
                        Monitor.Wait(messages, TimeSpan.FromMilliseconds(wait));
                    }
                    else
                    {
                        Monitor.Wait(messages);
                    }
                }
                if (idle != null)
                {
                    idleRan = true;
                    foreach (var handler in idle)
                    {
                        if (!handler.QueueIdle())
                        {
                            RemoveIdleHandler(handler);
                        }
                    }
                }
            }
        }

        internal void Remove(Handler target, Java.Lang.Object token)
        {
            lock (messages)
            {
                messages.RemoveAll(m => m.Target == target && (token == null || m.Obj == token));
            }
        }

        /// <summary>Pending messages are dropped, as Looper.quit does.</summary>
        internal void Quit()
        {
            lock (messages)
            {
                quitting = true;
                messages.Clear();
                Monitor.PulseAll(messages);
            }
        }
    }

    /// <summary>
    /// A thread's message loop. A host prepares the main thread's loop with PrepareMainLooper and
    /// runs it with Loop, as Android does for the app's main thread; the main thread's
    /// SynchronizationContext posts to it (await continues on the main thread).
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        [ThreadStatic]
        static Looper current;
        static Looper main;

        readonly MessageQueue queue = new MessageQueue();

        Looper()
        {
        }

        public MessageQueue Queue
        {
            get { return queue; }
        }

        public static Looper MainLooper
        {
            get { return Volatile.Read(ref main); }
        }

        public static Looper MyLooper()
        {
            return current;
        }

        public static void Prepare()
        {
            if (current != null)
            {
                throw new Java.Lang.RuntimeException("Only one Looper may be created per thread");
            }
            current = new Looper();
        }

        public static void PrepareMainLooper()
        {
            Prepare();
            if (Interlocked.CompareExchange(ref main, current, null) != null)
            {
                // Android throws IllegalStateException here, while this stub throws
                // InvalidOperationException.
                throw new InvalidOperationException("The main Looper has already been prepared.");
            }
            SynchronizationContext.SetSynchronizationContext(new Android.App.SyncContext());
        }

        /// <summary>Runs the calling thread's queue until Quit.</summary>
        public static void Loop()
        {
            var me = current;
            if (me == null)
            {
                throw new Java.Lang.RuntimeException("No Looper; Looper.prepare() wasn't called on this thread.");
            }
            Message msg;
            while ((msg = me.Queue.Next()) != null)
            {
                msg.Target.DispatchMessage(msg);
            }
        }

        public void Quit()
        {
            Queue.Quit();
        }
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper looper;

        public Handler(Looper looper)
        {
            if (looper == null)
            {
                throw new ArgumentNullException(nameof(looper));
            }
            this.looper = looper;
        }

        public Looper Looper
        {
            get { return looper; }
        }

        public virtual void HandleMessage(Message msg)
        {
        }

        internal void DispatchMessage(Message msg)
        {
            if (msg.Callback != null)
            {
                msg.Callback();
            }
            else
            {
                HandleMessage(msg);
            }
        }

        public bool SendMessage(Message msg)
        {
            msg.Target = this;
            // A message that is already queued can be sent again and then sits in the queue twice.
            // Android throws IllegalStateException for a message in use.
            return looper.Queue.Enqueue(msg, MessageQueue.Now);
        }

        public bool Post(Action action)
        {
            return PostDelayed(action, 0);
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            var msg = new Message { Target = this, Callback = action };
            return looper.Queue.Enqueue(msg, MessageQueue.Now + Math.Max(0, delayMillis));
        }

        /// <summary>A null token removes all of this handler's pending messages and callbacks.</summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token)
        {
            looper.Queue.Remove(this, token);
        }
    }

    /// <summary>A thread that prepares a looper, calls OnLooperPrepared and runs the loop.</summary>
    public class HandlerThread : Java.Lang.Thread
    {
        readonly object gate = new object();
        Looper looper;

        /// <summary>
        /// The priority is ignored, where Android applies it to the thread.
        /// </summary>
        public HandlerThread(string name, int priority) : base(name)
        {
        }

        /// <summary>Waits for the looper once the thread has started; null before Start.</summary>
        public Looper Looper
        {
            get
            {
                lock (gate)
                {
                    // A finished thread still hands back its quit looper here. Android returns
                    // null once the thread is no longer alive.
                    while (Started && looper == null)
                    {
                        Monitor.Wait(gate);
                    }
                    return looper;
                }
            }
        }

        protected virtual void OnLooperPrepared()
        {
        }

        public override void Run()
        {
            Looper.Prepare();
            lock (gate)
            {
                looper = Looper.MyLooper();
                Monitor.PulseAll(gate);
            }
            OnLooperPrepared();
            Looper.Loop();
        }

        public bool Quit()
        {
            var l = Looper;
            if (l == null)
            {
                return false;
            }
            l.Quit();
            return true;
        }
    }
}
