// The device (stand-in for an Android phone running the app): starts the app's launcher activity
// and carries out a user's commands, one a line, printing what the screen and the system show.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using AndroidStub;

namespace MapCheck.Device
{
    /// <summary>
    /// A phone with the app installed. Each one loads the app, the core and the platform into a load
    /// context of its own, so its static state starts afresh, as in a new app process.
    /// </summary>
    public class Device : IDisposable
    {
        /// <summary>
        /// Only these assemblies are loaded anew into each device's context. For any other
        /// assembly, Load returns null and the default context supplies it, so those assemblies are
        /// shared by every device.
        /// </summary>
        private static readonly string[] ProcessAssemblies = { "MapCheck.Device", "MapCheck.Droid", "MapCheck.Core.Framework", "SQLite-net", "Android.Stubs" };
        private readonly object phone;
        private readonly Type type;

        /// <summary>
        /// Loads this same assembly again inside the new context and creates Phone from there. That
        /// Phone type is not the Phone this code sees, so it can only be reached through
        /// reflection, by name.
        /// </summary>
        public Device(TextWriter output)
        {
            var context = new AppProcess();
            type = context.LoadFromAssemblyName(typeof(Device).Assembly.GetName()).GetType(typeof(Phone).FullName);
            phone = Activator.CreateInstance(type, output);
        }

        private class AppProcess : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                var dir = Path.GetDirectoryName(typeof(Device).Assembly.Location);
                return ProcessAssemblies.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(dir, name.Name + ".dll")) : null;
            }
        }

        public void Launch() => Call("Launch");

        public string Execute(string line) => (string)Call("Execute", line);

        public void Dispose() => Call("Dispose");

        /// <summary>
        /// Reflection wraps any exception from the phone in TargetInvocationException. Rethrowing
        /// the inner one keeps its type and stack trace for the caller. The bare throw after it is
        /// never reached, since Throw always throws; it only lets the method compile.
        /// </summary>
        private object Call(string name, params object[] args)
        {
            try
            {
                return type.GetMethod(name).Invoke(phone, args);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }

    /// <summary>The phone's side inside its own load context: runs the commands on the platform.</summary>
    public class Phone : IDisposable
    {
        private readonly Output output;

        /// <summary>
        /// Setting both the defaults and the current values makes this thread and every thread
        /// started later format dates and numbers as a Russian-language phone would.
        /// </summary>
        public Phone(TextWriter output)
        {
            var culture = new CultureInfo("ru-RU");
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            // The app's private files folder exists on a phone; here it is $HOME/Documents.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            this.output = new Output(output);
            // Set before Host.Start so that everything the app prints goes through the capturing
            // writer.
            Host.Out = this.output;
            Host.Start();
        }

        public void Launch()
        {
            // Waits until the launcher activity has settled, so the first command sees its screen.
            Ui.Launch();
            Host.WaitIdle();
        }

        /// <summary>Runs one command; returns (and prints) what it shows, with the toasts, dialogs and
        /// notifications that appeared meanwhile.</summary>
        public string Execute(string line)
        {
            // Capturing starts before the command runs, so toasts and dialogs printed by other
            // threads during it are included. Resetting it to null afterwards means output between
            // commands is printed but not returned.
            output.Capture = new StringBuilder();
            var result = Run(line.Trim());
            Host.WaitIdle();
            // Lets a continuation that is just arriving (a quick local read) land before returning.
            Thread.Sleep(20);
            Host.WaitIdle();
            // The command's own result is printed last, after whatever appeared while it ran, and
            // it is part of the returned text.
            if (!string.IsNullOrEmpty(result))
                output.WriteLine(result);
            var shown = output.Capture.ToString();
            output.Capture = null;
            return shown.TrimEnd();
        }

        private string Run(string line)
        {
            // Empty entries are dropped, so a blank or all-space line does nothing.
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "";
            // A missing argument becomes an empty string, so for example "select list" fails in
            // int.Parse with a FormatException and shows only its message.
            string Arg(int i) => parts.Length > i ? parts[i] : "";
            // Splits the line into at most words+1 pieces and keeps everything after the first
            // words pieces, so inner spaces survive. For example, "type name Ivan Petrov" gives
            // "Ivan Petrov" for Rest(2).
            string Rest(int words) => string.Join(" ", line.Split(' ', words + 1).Skip(words));
            try
            {
                switch (parts[0])
                {
                    case "screen": return Ui.Screen();
                    case "click": return Ui.Click(Arg(1));
                    case "type": return Ui.Type(Arg(1), Rest(2));
                    case "select": return Ui.Select(Arg(1), int.Parse(Arg(2)));
                    case "scroll": return Ui.Scroll(Arg(1), int.Parse(Arg(2)));
                    case "check": return Ui.Check(Arg(1));
                    case "menu": return Ui.Menu(Arg(1));
                    case "nav": return Ui.Nav(Arg(1));
                    case "home": return Ui.Home();
                    case "back": return Ui.Back();
                    case "dialog": return Ui.DialogButton(Arg(1));
                    case "date":
                        DatePickers.SetDate(int.Parse(Arg(1)), int.Parse(Arg(2)), int.Parse(Arg(3)));
                        return "";
                    case "map": return Maps.Describe();
                    case "marker":
                        Maps.TapInfoWindow(int.Parse(Arg(1)));
                        return "";
                    case "camera":
                        // Parsed with the invariant culture because ru-RU expects a decimal comma,
                        // so "55.75" would fail there.
                        Maps.MoveCamera(double.Parse(Arg(1), CultureInfo.InvariantCulture), double.Parse(Arg(2), CultureInfo.InvariantCulture));
                        return "";
                    case "start": return Ui.Start(Arg(1), parts.Skip(2));
                    case "broadcast": return Ui.Broadcast(Arg(1));
                    case "wait":
                        Thread.Sleep(int.Parse(Arg(1)));
                        return "";
                    case "quit":
                        Dispose();
                        return "";
                    default: return "ERROR: unknown command " + parts[0];
                }
            }
            catch (Exception ex)
            {
                // Expected failures, such as bad input or nothing on screen, show just their
                // message; any other exception shows in full with its stack trace.
                return "ERROR: " + (ex is InvalidOperationException || ex is FormatException || ex is ArgumentException ? ex.Message : ex.ToString());
            }
        }

        /// <summary>
        /// Stopping the host ends this device's app process.
        /// </summary>
        public void Dispose()
        {
            Host.Stop();
        }

        /// <summary>Host.Out: prints lines and keeps a copy of those printed during a command.</summary>
        private class Output : TextWriter
        {
            private readonly TextWriter inner;
            public StringBuilder Capture;

            public Output(TextWriter inner)
            {
                this.inner = inner;
            }

            public override Encoding Encoding
            {
                get { return inner.Encoding; }
            }

            /// <summary>
            /// Single characters go through Write(string), so they too take the lock and reach the
            /// capture.
            /// </summary>
            public override void Write(char value)
            {
                Write(value.ToString());
            }

            public override void Write(string value)
            {
                // The lock is needed because the app's threads and the command thread may print at
                // the same time.
                lock (this)
                {
                    inner.Write(value);
                    inner.Flush();
                    Capture?.Append(value);
                }
            }

            public override void WriteLine(string value)
            {
                Write(value + Environment.NewLine);
            }
        }
    }

    public static class Program
    {
        public static void Main()
        {
            // UTF-8 both ways, so the Russian text of the screens and of typed input reaches the
            // console intact.
            Console.OutputEncoding = Encoding.UTF8;
            Console.InputEncoding = Encoding.UTF8;
            using (var device = new Device(Console.Out))
            {
                device.Launch();
                string line;
                // Stops at end of input or at "quit", which is not passed to Execute; leaving the
                // using block disposes the device in either case.
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                    device.Execute(line);
            }
        }
    }
}
