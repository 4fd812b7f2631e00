/*
 * Covers the main list: paged loading from the server, which screen a row opens for each role, and
 * search by text and by number. Search is tested both online and from the downloaded store.
 * Given.Rows polls the screen text until the first rows match.
 */
using Xunit;

namespace MapCheck.Tests.App
{
    public class ListTests
    {
        [Fact]
        public void ListLoadsByPagesAndOpensTheEditScreenForAnInspector()
        {
            using (var app = new AppSession(location: Given.Location, before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4)))
            {
                // The first page holds 25 sites; scrolling to the last of them loads the rest, for
                // 30 in all.
                Assert.Contains("(25 items)", Given.Rows(app, "130,129"));
                app.Run("scroll listViewIssues 24");
                app.WaitFor("(30 items)");
                // Row 29 is the last one, and it must open site 101.
                app.Run("select listViewIssues 29");
                app.WaitFor("idIssue_Txt TextView \"№: 101\"");
            }
        }

        [Fact]
        public void CrewOpensTheCheckupScreen()
        {
            using (var app = new AppSession(location: Given.Location, before: Given.User(ServerFixture.CrewLogin, ServerFixture.CrewPassword, 5)))
            {
                // The crew sees six sites, starting with 101 and 109.
                Assert.Contains("(6 items)", Given.Rows(app, "101,109"));
                app.Run("select listViewIssues 0");
                app.WaitFor("activity CheckupActivity");
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SearchFindsByTextAndByNumber(bool online)
        {
            using (var app = new AppSession(location: Given.Location, before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4, online)))
            {
                // Online, the list shows the first page of 25; offline, the downloaded store gives
                // all 30.
                app.WaitFor(online ? "(25 items)" : "(30 items)");
                app.Run("click fabSearch");
                app.Run("type searchEditText Ленина");
                Assert.Contains("(4 items)", Given.Rows(app, "125,117,109,101"));
                // The result is a single row, so typing the number replaced the earlier text
                // instead of adding to it.
                app.Run("type searchEditText 117");
                Assert.Contains("(1 items)", Given.Rows(app, "117"));
                // The open search box takes the first Back; then twice to leave.
                app.Run("back");
                // The second Back only shows the press-again toast, and the third leaves the app.
                Assert.Contains("TOAST: Нажмите снова для выхода", app.Run("back"));
                app.Run("back");
                Assert.Equal("HOME", app.Run("screen"));
            }
        }
    }
}
