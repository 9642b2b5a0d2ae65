// Stand-in for Android's part in running the app: the main thread (a prepared main Looper running
// its loop), the app's start from the manifest (ActivityManager), the screen shown as text on
// standard output each time it changes (Screen) and the user's actions read as lines from standard
// input on another thread, each run on the main thread (UserActions). Logs go to standard error.
//
//   Host [--app <assembly path or name>]     (default: the Sharelink assembly)
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Android.OS;

namespace Host
{
    static class Program
    {
        static int Main(string[] args)
        {
            string appName = "Sharelink";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--app" && i + 1 < args.Length)
                {
                    appName = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Host [--app <assembly path or name>]");
                    return 2;
                }
            }
            var app = File.Exists(appName) ? Assembly.LoadFrom(Path.GetFullPath(appName)) : Assembly.Load(appName);

            Looper.PrepareMainLooper();
            var main = new Handler(Looper.MainLooper);
            var activities = new ActivityManager(app, main);
            if (activities.Launcher == null)
            {
                Console.Error.WriteLine(app.GetName().Name + " has no [Activity(MainLauncher = true)] to start.");
                return 1;
            }
            var screen = new Screen(activities);
            var actions = new UserActions(activities, screen);
            Looper.MainLooper.Queue.AddIdleHandler(screen);

            var started = new ManualResetEventSlim();
            main.Post(() =>
            {
                activities.Launch();
                screen.AfterNextIdle(started.Set);
            });
            var input = new Thread(() =>
            {
                started.Wait();
                ReadInput(main, actions, screen);
            }) { IsBackground = true, Name = "stdin" };
            input.Start();

            Looper.Loop();
            Console.Out.Flush();
            // Android ends the app's process with its last activity; threads the app left running end too.
            System.Environment.Exit(0);
            return 0;
        }

        /// <summary>
        /// Each line is run on the main thread; the next is read once the main queue has gone idle
        /// after it (the screen is up to date). The end of the input is a quit.
        /// </summary>
        static void ReadInput(Handler main, UserActions actions, Screen screen)
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Log.Write("> " + line);
                if (actions.Wait(line))
                {
                    continue;
                }
                var done = new ManualResetEventSlim();
                if (!main.Post(() =>
                {
                    actions.Run(line);
                    screen.AfterNextIdle(done.Set);
                }))
                {
                    return;
                }
                done.Wait();
            }
            main.Post(() => actions.Run("quit"));
        }
    }

    static class Log
    {
        public static void Write(string message)
        {
            Console.Error.WriteLine("[host] " + message);
        }
    }
}
