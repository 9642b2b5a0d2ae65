// Stand-in for Mono.Android: Java.Lang (Object with string conversions, Class, Thread, Runtime,
// Process, JavaSystem, Throwable and the exceptions the app catches).
using System;

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject, Java.Interop.IJavaPeerable, IDisposable
    {
        public Object()
        {
        }

        /// <summary>
        /// The handle and ownership are ignored; no Java peer exists behind this object.
        /// </summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public Class Class
        {
            get { return new Class(GetType()); }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(string value)
        {
            // Mono.Android would give a Java.Lang.String. Here it is a private wrapper, so its
            // Class.Name is the name of that nested type.
            return value == null ? null : new StringObject(value);
        }

        public static explicit operator string(Object value)
        {
            return value == null ? null : value.ToString();
        }

        sealed class StringObject : Object
        {
            readonly string value;

            public StringObject(string value)
            {
                this.value = value;
            }

            public override string ToString()
            {
                return value;
            }
        }
    }

    public sealed class Class : Object
    {
        readonly Type type;

        internal Class(Type type)
        {
            this.type = type;
        }

        public string Name
        {
            get { return type.FullName; }
        }
    }

    public interface ICloneable
    {
    }

    /// <summary>A Java thread over a System.Threading.Thread; Run is what the thread executes.</summary>
    public class Thread : Object
    {
        readonly System.Threading.Thread thread;
        volatile bool interrupted;

        public Thread(string name)
        {
            // A background thread does not keep the process alive. In Java, a thread started from
            // a non-daemon thread is itself non-daemon and holds the program open until it ends.
            thread = new System.Threading.Thread(Run) { Name = name, IsBackground = true };
        }

        public virtual void Run()
        {
        }

        internal bool Started { get; private set; }

        public void Start()
        {
            Started = true;
            thread.Start();
        }

        /// <summary>Sets the interrupt flag only; blocking calls are not broken off.</summary>
        public void Interrupt()
        {
            interrupted = true;
        }

        public bool IsInterrupted
        {
            get { return interrupted; }
        }

        public static void Sleep(long millis)
        {
            // Never throws InterruptedException, even after Interrupt, unlike Java's Thread.sleep.
            System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));
        }

        public interface IUncaughtExceptionHandler
        {
            void UncaughtException(Thread t, Throwable e);
        }
    }

    /// <summary>Runs commands as processes of this machine.</summary>
    public class Runtime : Object
    {
        static readonly Runtime current = new Runtime();

        Runtime()
        {
        }

        public static Runtime GetRuntime()
        {
            return current;
        }

        /// <summary>The command is split at spaces into the program and its arguments.</summary>
        public Process Exec(string command)
        {
            // Only the space character separates words here, while Java also splits at tabs and
            // line breaks. An empty command throws IndexOutOfRangeException, where Java throws
            // IllegalArgumentException.
            var parts = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var info = new System.Diagnostics.ProcessStartInfo(parts[0]) { UseShellExecute = false };
            for (int i = 1; i < parts.Length; i++)
            {
                info.ArgumentList.Add(parts[i]);
            }
            try
            {
                return new Process(System.Diagnostics.Process.Start(info));
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                throw new Java.IO.IOException(e.Message);
            }
        }
    }

    public class Process : Object
    {
        readonly System.Diagnostics.Process process;

        internal Process(System.Diagnostics.Process process)
        {
            this.process = process;
        }

        public int WaitFor()
        {
            process.WaitForExit();
            return process.ExitCode;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                process.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public static class JavaSystem
    {
        public static void Exit(int status)
        {
            Environment.Exit(status);
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public void PrintStackTrace()
        {
            Console.Error.WriteLine(ToString());
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class InterruptedException : Exception
    {
    }

    public class SecurityException : RuntimeException
    {
    }

    public class NullPointerException : RuntimeException
    {
    }
}

namespace Java.Interop
{
    public interface IJavaPeerable
    {
    }
}
