/*
 * Checks the filter and sort screen against the list on the main screen. Each test opens the
 * filter from the menu, changes one control, goes home and polls the list with Given.Rows until
 * its first rows match. Online sessions read the list from the server. Sessions stored with online
 * false wait for the full download of 30 sites.
 */
using Xunit;

namespace MapCheck.Tests.App
{
    public class FilterTests
    {
        [Fact]
        public void DistrictsComeFromTheProjectsAndTheListFollows()
        {
            using (var app = new AppSession(location: Given.Location, before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4)))
            {
                // The list must first show 130 on top, so the later order check starts from a
                // known state.
                Given.Rows(app, "130");
                app.Run("menu filter");
                var screen = app.WaitFor("RadioButton \"Калининский район\"");
                // The district list must not offer these two names.
                Assert.DoesNotContain("Служебный", screen);
                Assert.DoesNotContain("Архив", screen);
                // Все, Уфа, Уфимский район, Стерлитамак, ...
                app.Run("select radio_group1 3");
                app.Run("home");
                // After the district is picked, the list starts with 129 and 128 and holds only
                // two rows.
                Assert.Contains("(2 items)", Given.Rows(app, "129,128"));
            }
        }

        [Fact]
        public void EachSortReordersTheDownloadedList()
        {
            using (var app = new AppSession(location: Given.Location, before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4, false)))
            {
                // Without the online flag the full download runs, and all 30 sites are listed.
                app.WaitFor("(30 items)");
                Given.Rows(app, "130,129");
                // Each pair holds a sort button and the first two rows it must produce; the last
                // pair restores the starting order 130,129.
                foreach (var (button, first) in new[] { ("rAssociatedProject", "101,102"), ("rByAlphabet", "128,129"), ("rByLastCheckupDate", "101,105"), ("rByDistance", "105,104"), ("rНewerFirst", "130,129") })
                {
                    app.Run("menu filter");
                    app.WaitFor("activity FilterSortActivity");
                    app.Run("check " + button);
                    app.Run("home");
                    // Rows fails the test after 20 seconds if the expected first rows never
                    // appear.
                    Given.Rows(app, first);
                }
            }
        }

        [Fact]
        public void ExportAndOnlyMineNarrowTheDownloadedList()
        {
            using (var app = new AppSession(location: Given.Location, before: Given.User(ServerFixture.CrewLogin, ServerFixture.CrewPassword, 5, false)))
            {
                Given.Rows(app, "101,109,121,129,111,119");
                app.Run("menu filter");
                // For the crew, both the exported filter and only-mine are on when the screen
                // first opens.
                Assert.Contains("CheckBoxMyAssignTo SwitchCompat \"Только мои\" checked", app.WaitFor("rbExport1 RadioButton \"Выгруженные\" checked"));
                app.Run("check CheckBoxMyAssignTo");
                app.Run("home");
                // The list grows from six rows to nine here, so checking the switch turned
                // only-mine off.
                Assert.Contains("(9 items)", Given.Rows(app, "101,109,113,121,129,103,111,119,123"));
                app.Run("menu filter");
                app.Run("check rbExportNull");
                app.Run("home");
                // With the export filter cleared, the whole downloaded list of 30 is back.
                app.WaitFor("(30 items)");
            }
        }
    }
}
