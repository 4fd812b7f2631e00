using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xunit;

namespace MapCheck.Tests.App
{
    public class MapTests
    {
        /// <summary>The markers' positions ("lat, lon") once at least count are shown.</summary>
        private static string[] Markers(AppSession app, int count)
        {
            var watch = Stopwatch.StartNew();
            string[] lines;
            while ((lines = app.Run("map").Split('\n').Skip(1).ToArray()).Length < count && watch.ElapsedMilliseconds < 20000)
                Thread.Sleep(100);
            return lines.Select(l => l.Substring(l.LastIndexOf('|') + 1).Trim()).ToArray();
        }

        // A crew has "only mine" on and its taps open the checkup; an inspector sees every site
        // and its taps open the editor.
        [Theory]
        [InlineData(ServerFixture.CrewLogin, ServerFixture.CrewPassword, 5, "activity CheckupActivity", "\"№")]
        [InlineData(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4, "activity EditInspectorIssueActivity", "\"№: ")]
        public void MapShowsTheUsersSitesAroundTheCameraAndOpensOne(string login, string password, int role, string opens, string number)
        {
            using (var app = new AppSession(location: "54.73,55.95,5", before: Given.User(login, password, role)))
            {
                app.WaitFor("activity MainActivity");
                app.Run("nav rm");
                app.Run("camera 54.73 55.95");

                // At zoom 13 the map shows about ±0.063° of latitude and ±0.031° of longitude
                // here, so the Sterlitamak sites are out.
                var sites = app.Server.Seed["issues"].Where(i => (role == 4 || (int?)i["assigned"] == 17)
                        && Math.Abs((double)i["fields"]["33"] - 54.73) < 0.063 && Math.Abs((double)i["fields"]["34"] - 55.95) < 0.031)
                    .ToDictionary(i => string.Format(CultureInfo.InvariantCulture, "{0}, {1}", (double)i["fields"]["33"], (double)i["fields"]["34"]), i => (int)i["id"]);
                var shown = Markers(app, sites.Count);
                Assert.Equal(sites.Keys.OrderBy(p => p), shown.OrderBy(p => p));

                app.Run("marker 0");
                app.WaitFor(opens);
                app.WaitFor(number + sites[shown[0]] + "\"");
            }
        }

        // After the full download the markers come from the store, and the role from the user.
        [Fact]
        public void InspectorAfterTheFullDownloadOpensTheEditorFromTheMap()
        {
            using (var app = new AppSession(location: "54.73,55.95,5", before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4, false)))
            {
                SyncTests.Downloaded(app);
                app.Run("nav rm");
                app.Run("camera 54.73 55.95");
                Markers(app, 1);
                app.Run("marker 0");
                app.WaitFor("activity EditInspectorIssueActivity");
            }
        }
    }
}
