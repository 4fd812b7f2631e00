/*
 * Tests signing in, a stored user at launch, sign-in errors and signing out. Also holds Given, the
 * helpers other app tests use to prepare the database before launch and to read the list. A
 * session's before action runs against the app's database ahead of launch. Given.User and
 * DownloadedToday are such actions, and they can be chained with +. The assertions read the User
 * and Setting tables through app.Database.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MapCheck.Core.Framework.Database.DAL;
using MapCheck.Core.Framework.DomainModel;
using Xunit;

namespace MapCheck.Tests.App
{
    public class SignInTests
    {
        [Fact]
        public void InspectorSignsInAndSeesTheList()
        {
            using (var app = new AppSession())
            {
                app.SignIn(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
                app.WaitFor("txtViewIssueId");
                app.Run("home");
                // The account header shows the name the server returned for this login.
                Assert.Contains("nameAccount TextView \"Ирина Петрова\"", app.Run("screen"));
                var user = app.Database.User.Get();
                // The stored user is id 5 with role 4, and the password is kept as typed.
                Assert.Equal((5, 4, ServerFixture.InspectorPassword), (user.UserId, user.RoleId, user.Password));
            }
        }

        [Fact]
        public void StoredUserGoesStraightToTheList()
        {
            // The stored row carries wrong details and role 4; at launch, without a sign-in, they
            // are replaced with the server's values, role 5 included.
            using (var app = new AppSession(before: db => db.User.Insert(new User { UserId = 17, Login = ServerFixture.CrewLogin, Password = ServerFixture.CrewPassword, RoleId = 4, Name = "old", Email = "old@x" })))
            {
                app.WaitFor("activity MainActivity");
                var user = app.Database.User.Get();
                Assert.Equal(("Олег", "Сидоров", "crew@inspections.example", 5), (user.Name, user.LastName, user.Email, user.RoleId));
            }
        }

        // The refused user goes with the date of the full download, so signing in again lists
        // the sites instead of an empty store.
        [Fact]
        public void StoredUserRefusedByTheServerIsRemovedAndSigningInAgainShowsTheList()
        {
            // The stored password differs from the server's, so the server refuses the stored user
            // at launch.
            using (var app = new AppSession(location: Given.Location, before: Given.User(ServerFixture.CrewLogin, "changed", 5) + Given.DownloadedToday))
            {
                app.WaitFor("btn_authorization");
                Assert.Null(app.Database.User.Get());
                app.SignIn(ServerFixture.CrewLogin, ServerFixture.CrewPassword);
                // The list fills right after the new sign-in because the stored download date went
                // with the refused user.
                Given.Rows(app, "101,109");
            }
        }

        [Fact]
        public void SignInShowsEachError()
        {
            using (var app = new AppSession(location: Given.Location))
            {
                app.WaitFor("btn_authorization");
                // Run's output and the following screen are joined, so the error is found
                // whichever of the two shows it.
                Assert.Contains("txt_lt_login TextInputLayout error=\"Поле не может быть пустым\"", app.Run("click btn_authorization") + app.Run("screen"));
                app.Run("type txt_login " + ServerFixture.InspectorLogin);
                Assert.Contains("txt_lt_password TextInputLayout error=\"Поле не может быть пустым\"", app.Run("click btn_authorization") + app.Run("screen"));
                app.Run("type txt_password wrong");
                app.Run("click btn_authorization");
                app.WaitForLog("TOAST: Неверный логин или пароль");
                // A refused sign-in stores no user.
                Assert.Null(app.Database.User.Get());
            }
        }

        [Fact]
        public void AboutThenSignOutThenBackTwiceLeaves()
        {
            using (var app = new AppSession(location: Given.Location, before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4, false) + Given.DownloadedToday))
            {
                app.WaitFor("activity MainActivity");
                Assert.Contains("DIALOG: О программе | Версия: 1.0 | Ок", app.Run("nav about"));
                app.Run("dialog positive");
                Assert.Contains("DIALOG: Выход | Вы действительно хотите выйти?", app.Run("nav exit"));
                app.Run("dialog positive");
                app.WaitFor("activity AuthorizationActivity");
                Assert.Null(app.Database.User.Get());
                // Signing out clears both the user and the full-download date.
                Assert.Null(app.Database.Setting.Get("SettingDateUpdated"));
                Assert.Contains("TOAST: Нажмите снова для выхода", app.Run("back"));
                app.Run("back");
                Assert.Equal("HOME", app.Run("screen"));
            }
        }
    }

    /// <summary>Device states the app tests start from, and reading the issue list off the screen.</summary>
    internal static class Given
    {
        /// <summary>
        /// Latitude, longitude and a third value, in the format AppSession takes for its location.
        /// </summary>
        public const string Location = "54.7115,55.946,5";

        /// <summary>
        /// Stores the current time in the same format that SyncTests parses for SettingFirstStart.
        /// </summary>
        public static readonly Action<Database> DownloadedToday = db => db.Setting.InsertOrReplace("SettingDateUpdated", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));

        /// <summary>
        /// A stored user; online: the list stays on the server (the full download is marked as
        /// running, so none starts at launch).
        /// </summary>
        public static Action<Database> User(string login, string password, int role, bool online = true)
        {
            return db =>
            {
                // Role 4 gets user id 5 and any other role gets 17, matching the id sign-in gives
                // the inspector.
                db.User.Insert(new User { UserId = role == 4 ? 5 : 17, Login = login, Password = password, RoleId = role });
                // Writing "True" marks a download as running, so none starts at launch; with
                // online false the setting is left unset.
                if (online)
                    db.Setting.InsertOrReplace("SettingLoadUpdated", "True");
            };
        }

        /// <summary>Polls until the list has loaded and its rows start with these issue numbers.</summary>
        public static string Rows(AppSession app, string first, int ms = 20000)
        {
            var watch = Stopwatch.StartNew();
            string screen, rows;
            do
            {
                // The sleep comes first, so even a screen that already matches is read after a 100
                // ms pause.
                Thread.Sleep(100);
                screen = app.Run("screen");
                // Issue numbers are read from the screen text in display order and joined with
                // commas, giving for example "130,129,128".
                rows = string.Join(",", Regex.Matches(screen, "№: (\\d+)").Select(m => m.Groups[1].Value));
                // Past the limit, the test fails and reports the rows found and the whole screen.
                if (watch.ElapsedMilliseconds > ms)
                    Assert.Fail($"rows {rows}, expected {first}...; the screen:\n{screen}");
            }
            while (screen.Contains("(refreshing)") || !(rows + ",").StartsWith(first + ","));
            return screen;
        }
    }
}
