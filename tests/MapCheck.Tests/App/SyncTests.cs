/*
 * Checks the background sync. This covers the full download that lets the app list sites without
 * network, the sender that empties the edit and checkup queues, and when sending is scheduled.
 * Until and Downloaded are polling helpers the other app tests call, and each gives up after 20
 * seconds. Relaunch replaces the session's device over the same HOME and server, so a test can see
 * how the stored state behaves after a restart.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Core.Framework.DomainModel;
using Newtonsoft.Json;
using Xunit;

namespace MapCheck.Tests.App
{
    /// <summary>The background sync: the full download for cached mode and the sending of queued data.</summary>
    public class SyncTests
    {
        /// <summary>
        /// Polls every 100 ms. The condition is checked before any sleep, so one that is already
        /// true returns at once; after 20 seconds the assertion fails and names what.
        /// </summary>
        internal static void Until(Func<bool> done, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.ElapsedMilliseconds < 20000, what + " did not happen within 20 s");
                Thread.Sleep(100);
            }
        }

        /// <summary>Waits until the full download has stored its date and ended.</summary>
        internal static void Downloaded(AppSession app)
        {
            // The wait ends only when the download date is stored and SettingLoadUpdated reads
            // False.
            Until(() => app.Database.Setting.Get("SettingDateUpdated") != null && app.Database.Setting.Get("SettingLoadUpdated").Value == "False", "the full download");
        }

        /// <summary>Closes the app and starts it again over the same HOME and server.</summary>
        private static Device.Device Relaunch(AppSession app)
        {
            // The old device is disposed before the new one launches; the session still holds its
            // old Device, so callers use the returned one.
            app.Device.Dispose();
            var device = new Device.Device(TextWriter.Null);
            device.Launch();
            return device;
        }

        [Fact]
        public void DownloadAfterSignInServesTheListWithoutNetwork()
        {
            using (var app = new AppSession(location: CheckupTests.Here))
            {
                app.SignIn(ServerFixture.CrewLogin, ServerFixture.CrewPassword);
                Downloaded(app);

                // The device goes offline before the relaunch, so the list can only come from the
                // store.
                Environment.SetEnvironmentVariable("DEVICE_OFFLINE", "1");
                using (var device = Relaunch(app))
                    Until(() => device.Execute("screen").Contains("№: 101"), "the stored list");
            }
        }

        [Fact]
        public void AlarmSendsQueuedEditThatLeavesTheQueueAndTheListShowsIt()
        {
            // An edit saved without a new photo is queued with no uploads.
            var edit = new IssueAttachmentsModel { IssueAttachments = new IssueAttachments { Id = 130, Subject = "г Уфа, ул Новая, д 1", Uploads = null } };
            // The session starts offline, with the stored inspector and the edit for 130 already
            // queued.
            using (var app = new AppSession(location: CheckupTests.Here, offline: true, before: db =>
            {
                Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4, false)(db);
                db.UpdatedIssues.InsertOrReplace(new UpdateIssue { Id = 130, Json = JsonConvert.SerializeObject(edit) });
            }))
            {
                // Started offline: no download, so the list reads the server once it is reachable.
                app.WaitFor("Не найдено");
                Environment.SetEnvironmentVariable("DEVICE_OFFLINE", null);
                // With the network back, the broadcast starts sending the queue.
                app.Run("broadcast SendServices");

                // The new subject appearing in the list shows the server took the edit.
                app.WaitFor("ул Новая, д 1");
                Assert.Empty(app.Database.UpdatedIssues.GetList());
            }
        }

        [Fact]
        public void UploadItemSendsCheckupSavedOffline()
        {
            using (var app = new AppSession(location: CheckupTests.Here))
            {
                CheckupTests.OpenFirstSite(app);
                // The device goes offline after the site opens, so the checkup is saved locally.
                Environment.SetEnvironmentVariable("DEVICE_OFFLINE", "1");
                app.Run("click uploadPhotoBefore");
                app.Run("click uploadPhotoUfter");
                app.Run("click btnConfrim");
                app.WaitFor("activity MainActivity");
                app.Run("nav upload");
                app.WaitForLog("TOAST: Нет интернет соединения");
                // The offline upload attempt leaves SendType at 0; after the send below it is 1.
                Assert.Equal(0, app.Database.AddCheckup.GetList().Single().SendType);

                Environment.SetEnvironmentVariable("DEVICE_OFFLINE", null);
                app.Run("nav upload");
                app.WaitForLog("NOTIFY: Отправлено чекапов | 1 из 1");
                Assert.Equal(1, app.Database.AddCheckup.GetList().Single().SendType);
                Assert.EndsWith(".jpg", CheckupTests.LastCheckup(101).Checkup.UrlImageAfter);
            }
        }

        [Fact]
        public void LaterStartSchedulesSendingAfterTheStoredFirstStart()
        {
            using (var app = new AppSession(location: CheckupTests.Here))
            {
                app.SignIn(ServerFixture.CrewLogin, ServerFixture.CrewPassword);
                Downloaded(app);
                // The app stores the first start after sign-in, and no send has run yet.
                Until(() => app.Database.Setting.Get("SettingFirstStart") != null, "the first start");
                Assert.Null(app.Database.Setting.Get("SettingDateSend"));

                // The first start is stored in the format it is read in; an hour later, past the
                // first five minutes, sending is due at once.
                const string format = "dd.MM.yyyy HH:mm:ss";
                var firstStart = DateTime.ParseExact(app.Database.Setting.Get("SettingFirstStart").Value, format, null);
                // Moving the stored first start an hour back makes the next launch treat the first
                // five minutes as long past.
                app.Database.Setting.InsertOrReplace("SettingFirstStart", firstStart.AddHours(-1).ToString(format));
                using (Relaunch(app))
                    Until(() => app.Database.Setting.Get("SettingDateSend") != null, "a send run");
            }
        }
    }
}
