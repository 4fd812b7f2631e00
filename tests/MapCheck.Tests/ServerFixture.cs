using System;
using System.IO;
using System.Linq;
using MapCheck.Server;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace MapCheck.Tests
{
    /// <summary>
    /// Starts the stand-in server (stubs/Server) with a fresh copy of its seed on a free loopback
    /// port and points the core at it through MAPCHECK_SERVER; use it as a class fixture.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public const string InspectorLogin = "inspector";
        public const string InspectorPassword = "insp-2024";
        public const string CrewLogin = "crew";
        public const string CrewPassword = "crew-2024";

        private readonly WebApplication server;

        public ServerFixture()
        {
            server = MapCheckServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            Url = server.Urls.First();
            Seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            Environment.SetEnvironmentVariable("MAPCHECK_SERVER", Url);
        }

        /// <summary>
        /// The server's base address, e.g. http://127.0.0.1:40123.
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// The seed the server started from, to compute the expected replies.
        /// </summary>
        public JObject Seed { get; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MAPCHECK_SERVER", null);
            server.StopAsync().GetAwaiter().GetResult();
            server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
