// Stand-in for the Android process: the main looper thread, the activity stack and the app's
// resources folder. The host API the device and the other stand-ins use (namespace AndroidStub).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using Android.App;

namespace AndroidStub
{
    public static class Host
    {
        private static readonly object gate = new object();
        private static readonly Queue<Action> queue = new Queue<Action>();
        private static Thread main;
        private static bool busy;
        private static bool stopped;
        private static Assembly appAssembly;

        public static TextWriter Out { get; set; } = Console.Out;

        public static List<Activity> Activities { get; } = new List<Activity>();

        public static Activity Top
        {
            get { lock (Activities) return Activities.LastOrDefault(); }
        }

        /// <summary>True after the app sent the user to the home screen.</summary>
        public static bool AtHome { get; internal set; }

        public static bool IsMainThread
        {
            get { return Thread.CurrentThread == main; }
        }

        public static Assembly AppAssembly
        {
            get
            {
                if (appAssembly == null)
                    appAssembly = FindAppAssembly();
                return appAssembly;
            }
        }

        public static string ResourcesDir
        {
            get { return Path.Combine(Path.GetDirectoryName(AppAssembly.Location), "Resources"); }
        }

        private static Assembly FindAppAssembly()
        {
            Func<Assembly, bool> isApp = a => a.GetCustomAttributes<Android.Runtime.ResourceDesignerAttribute>().Any(r => r.IsApplication);
            // Each device loads the app into its own load context, as each phone runs its own process.
            var context = AssemblyLoadContext.GetLoadContext(typeof(Host).Assembly);
            var found = context.Assemblies.FirstOrDefault(isApp);
            if (found != null)
                return found;
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(typeof(Host).Assembly.Location), "*.dll"))
            {
                try
                {
                    var asm = context.LoadFromAssemblyName(AssemblyName.GetAssemblyName(file));
                    if (isApp(asm))
                        return asm;
                }
                catch
                {
                }
            }
            throw new InvalidOperationException("no assembly with [ResourceDesigner(IsApplication = true)]");
        }

        /// <summary>Starts the main thread (each device's platform runs once, in its own load context).</summary>
        public static void Start()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Crash((Exception)e.ExceptionObject);
            main = new Thread(Loop) { IsBackground = true, Name = "main" };
            main.Start();
        }

        /// <summary>Ends the main thread; later posts and delayed posts are dropped.</summary>
        public static void Stop()
        {
            lock (gate)
            {
                stopped = true;
                queue.Clear();
                Monitor.PulseAll(gate);
            }
            main.Join(2000);
        }

        internal static bool Stopped
        {
            get { return stopped; }
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            while (true)
            {
                Action next;
                lock (gate)
                {
                    busy = false;
                    Monitor.PulseAll(gate);
                    while (queue.Count == 0 && !stopped)
                        Monitor.Wait(gate);
                    if (stopped)
                        return;
                    next = queue.Dequeue();
                    busy = true;
                }
                Run(next);
            }
        }

        internal static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Crash(ex);
            }
        }

        /// <summary>
        /// An exception from posted work is only printed here, and the main loop goes on with the
        /// next item; on Android an uncaught exception on the main thread ends the app's process.
        /// </summary>
        public static void Crash(Exception ex)
        {
            Console.Error.WriteLine("CRASH: " + ex);
        }

        public static void Post(Action action)
        {
            lock (gate)
            {
                if (stopped)
                    return;
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        public static void PostDelayed(Action action, long delayMillis)
        {
            if (delayMillis <= 0)
            {
                Post(action);
                return;
            }
            Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => Post(action), TaskScheduler.Default);
        }

        public static void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        public static T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    done.Set();
                });
                while (!done.Wait(100))
                {
                    if (stopped)
                        throw new InvalidOperationException("the main thread is stopped");
                }
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        /// <summary>Waits until the main queue is empty and nothing runs on it (at most timeoutMillis).</summary>
        public static bool WaitIdle(int timeoutMillis = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
            lock (gate)
            {
                while (busy || queue.Count > 0)
                {
                    if (stopped)
                        return true;
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(gate, left);
                }
            }
            return true;
        }

        private class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Host.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                Host.Invoke(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
