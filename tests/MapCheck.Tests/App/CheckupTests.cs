/*
 * Drives the crew's checkup screen from start to finish. Each test signs in, waits for the full
 * download, opens site 101, submits a checkup with photos and then reads the latest checkup for
 * that site back from the server. OpenFirstSite must run before the screen commands. LastCheckup
 * is also called by the drawer and sync tests. DEVICE_CAMERA is a process-wide environment
 * variable that is set before any photo is taken.
 */
using System;
using System.Net;
using MapCheck.Core.Framework.Api;
using MapCheck.Core.Framework.Api.ApiClasses;
using MapCheck.Core.Framework.Api.Models;
using Xunit;

namespace MapCheck.Tests.App
{
    /// <summary>A crew's checkup screen: a cleanup and an obstacle report, sent by OneCheckupSendService.</summary>
    public class CheckupTests
    {
        /// <summary>
        /// Holds latitude, longitude and a third value; the tests expect the first two back, as
        /// strings, on the stored checkup.
        /// </summary>
        public const string Here = "54.73,55.95,5";

        /// <summary>Signs the crew in, lets the full download end and opens the first site of the list (101).</summary>
        internal static void OpenFirstSite(AppSession app)
        {
            app.SignIn(ServerFixture.CrewLogin, ServerFixture.CrewPassword);
            // Waiting for the download first lets the list read the stored sites, so site 101 is
            // the first row.
            SyncTests.Downloaded(app);
            app.WaitFor("№: 101");
            app.Run("select listViewIssues 0");
            app.WaitFor("№101");
            // This is set before any photo button is tapped, so the later photo steps have a
            // picture to return.
            Environment.SetEnvironmentVariable("DEVICE_CAMERA", app.Picture());
        }

        internal static CheckupModelRsp LastCheckup(int issueId)
        {
            new ApiClient().SetUser(ServerFixture.CrewLogin, ServerFixture.CrewPassword);
            var last = ApiCheckup.GetLastCheckup(issueId);
            // A non-OK status fails the test here, before the checkup fields are read.
            Assert.Equal(HttpStatusCode.OK, last.StatusCod);
            return last;
        }

        [Fact]
        public void CleanupWithBeforeAndAfterPhotosReachesTheServer()
        {
            using (var app = new AppSession(location: Here))
            {
                OpenFirstSite(app);
                app.Run("click uploadPhotoBefore");
                app.Run("click uploadPhotoUfter");
                app.Run("click btnConfrim");

                // The sent notification is awaited in the log before the server is queried, so the
                // assertions see this checkup and not an older one.
                app.WaitForLog("NOTIFY: Чекап: г Уфа, ул Ленина, д 3 | Отправлен");
                var last = LastCheckup(101).Checkup;
                // Here is "54.73,55.95,5", so the stored coordinates must equal its first two
                // parts.
                Assert.Equal(("54.73", "55.95"), (last.Latitude, last.Longitude));
                Assert.EndsWith(".jpg", last.UrlImageBefore);
                Assert.EndsWith(".jpg", last.UrlImageAfter);
            }
        }

        [Fact]
        public void ObstacleReportWithCommentAndPhotoReachesTheServer()
        {
            using (var app = new AppSession(location: Here))
            {
                OpenFirstSite(app);
                app.Run("select tabLayout 1");
                app.Run("type txtComment Ворота закрыты");
                app.Run("click btnSelectPhoto");
                app.Run("click btnSave");

                app.WaitForLog("NOTIFY: Чекап: г Уфа, ул Ленина, д 3 | Отправлен");
                Assert.EndsWith(".jpg", LastCheckup(101).Checkup.UrlImageAfter);
            }
        }
    }
}
