/*
 * Sets up one app run per test: a temporary HOME, device settings passed as environment variables,
 * a new server fixture, an optional database seeding step, and a device whose output goes into one
 * log. Commands and polling go through Device.Execute. Dispose stops the device and server, clears
 * the variables and removes the home folder. The settings are process-wide, so sessions alive at
 * the same time share them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MapCheck.Core.Framework.Database.DAL;
using SkiaSharp;
using Xunit;

namespace MapCheck.Tests.App
{
    /// <summary>
    /// The app on a fresh device: its own server with the seed, a temporary HOME, and the device
    /// settings given; every line the device prints is kept in Log.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        /// <summary>
        /// Collects everything the device prints; Log returns a snapshot of it.
        /// </summary>
        private readonly StringWriter log = new StringWriter();

        public AppSession(string location = null, string camera = null, bool offline = false, bool launch = true, Action<Database> before = null)
        {
            Home = Directory.CreateTempSubdirectory("mapcheck-home-").FullName;
            // Set before anything is created, so the server, the seeding step and the device all
            // see this session's home and settings; a null value removes the variable.
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", location);
            Environment.SetEnvironmentVariable("DEVICE_CAMERA", camera);
            Environment.SetEnvironmentVariable("DEVICE_OFFLINE", offline ? "1" : null);
            Server = new ServerFixture();
            if (before != null)
            {
                // The database file lives under Home/Documents, so that folder must exist before
                // the seeding step opens it.
                Directory.CreateDirectory(Path.Combine(Home, "Documents"));
                before(Database);
            }
            // Created after seeding, so on launch the app finds the stored data.
            Device = new Device.Device(TextWriter.Synchronized(log));
            if (launch)
                Device.Launch();
        }

        public string Home { get; }

        public ServerFixture Server { get; }

        public Device.Device Device { get; }

        public string Log
        {
            get { lock (log) return log.ToString(); }
        }

        /// <summary>The app's own database file, opened through the core.</summary>
        public Database Database
        {
            get { return new Database(Path.Combine(Home, "Documents", "mep_check.db3")); }
        }

        public string Run(string command)
        {
            var shown = Device.Execute(command);
            Assert.DoesNotContain("ERROR: ", shown);
            return shown;
        }

        /// <summary>Polls the screen until it shows the text; fails with the last screen.</summary>
        public string WaitFor(string text, int ms = 20000)
        {
            var watch = Stopwatch.StartNew();
            string screen;
            // Each pass takes a fresh screen dump about every 100 ms, and the timeout is checked
            // only after a miss, so text that appears late still counts.
            while (!(screen = Device.Execute("screen")).Contains(text))
            {
                if (watch.ElapsedMilliseconds > ms)
                    Assert.Fail($"'{text}' not shown within {ms} ms; the screen:\n{screen}\nlog:\n{Log}");
                Thread.Sleep(100);
            }
            return screen;
        }

        /// <summary>Waits until the device has printed the line (a toast, dialog or notification).</summary>
        public void WaitForLog(string text, int ms = 20000)
        {
            var watch = Stopwatch.StartNew();
            while (!Log.Contains(text))
            {
                if (watch.ElapsedMilliseconds > ms)
                    Assert.Fail($"'{text}' not printed within {ms} ms; log:\n{Log}");
                Thread.Sleep(100);
            }
        }

        public string SignIn(string login, string password)
        {
            WaitFor("btn_authorization");
            Run("type txt_login " + login);
            Run("type txt_password " + password);
            Run("click btn_authorization");
            return WaitFor("activity MainActivity");
        }

        /// <summary>Writes a small JPEG picture for the camera to take.</summary>
        public string Picture(string name = "photo.jpg")
        {
            var path = Path.Combine(Home, name);
            // An 80 by 60 single-colour bitmap is saved as JPEG at quality 90 under Home, so
            // Dispose removes it with the folder.
            using (var bitmap = new SKBitmap(80, 60))
            {
                bitmap.Erase(SKColors.SteelBlue);
                using (var file = File.Create(path))
                    bitmap.Encode(file, SKEncodedImageFormat.Jpeg, 90);
            }
            return path;
        }

        public void Dispose()
        {
            Device.Dispose();
            Server.Dispose();
            foreach (var name in new[] { "HOME", "DEVICE_LOCATION", "DEVICE_CAMERA", "DEVICE_OFFLINE" })
                Environment.SetEnvironmentVariable(name, null);
            // An IOException while deleting is swallowed so cleanup cannot fail the test; other
            // exceptions still propagate.
            try
            {
                Directory.Delete(Home, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
