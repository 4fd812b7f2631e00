/*
 * Exercises the inspector's edit screen for site 130, both online and offline. Saved edits go into
 * the UpdatedIssues queue in the app's database and leave it once sent. The tests check that queue
 * and then the issue as read back through ApiClient. DEVICE_OFFLINE and DEVICE_CAMERA are
 * process-wide environment variables. The offline test clears DEVICE_OFFLINE again before it
 * broadcasts SendServices.
 */
using System;
using System.Linq;
using MapCheck.Core.Framework.Api;
using MapCheck.Core.Framework.Api.Models;
using Newtonsoft.Json;
using Xunit;

namespace MapCheck.Tests.App
{
    public class EditTests
    {
        [Fact]
        public void InspectorEditIsSentAndLeavesTheQueue()
        {
            // Given.User with its default online flag marks the download as running, so the list
            // comes from the server.
            using (var app = new AppSession(location: "54.7405,55.9543,5", before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4)))
            {
                Environment.SetEnvironmentVariable("DEVICE_CAMERA", app.Picture());
                app.WaitFor("txtViewIssueId TextView \"№: 130\"");
                app.Run("click txtViewIssueId");
                app.WaitFor("idIssue_Txt TextView \"№: 130\"");
                // The location's latitude 54.7405 is shown with a comma as the decimal separator.
                app.WaitFor("Latitude_Text_Edit EditText \"54,7405\"");
                app.Run("type BunkerCount_Text_Edit 5");
                app.Run("type BlueConteiner_Text_Edit 6");
                app.Run("click Date_Issue");
                app.Run("date 2026 3 15");
                app.Run("click Upload_Photo");
                app.WaitFor("imgPhoto ImageView [bitmap]");
                app.Run("click UpdateIssue_Button");
                // Only the prefix is awaited here; the full line, with the site and the status, is
                // asserted from the log next.
                app.WaitForLog("NOTIFY: ПК - ");

                Assert.Contains("NOTIFY: ПК - г Уфа, ул Карла Маркса, д 6 | Обновлено", app.Log);
                // An empty queue after the notification shows that the edit was sent and not kept
                // for later.
                Assert.Empty(app.Database.UpdatedIssues.GetList());
                var api = new ApiClient();
                api.SetUser(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
                var issue = api.Issue.GetIssueById(130).IssueAttachments;
                // Custom field values are turned into strings keyed by id, so they compare with
                // the typed text whatever JSON type they came back as.
                var fields = issue.CustomFields.ToDictionary(f => f.Id, f => Convert.ToString(f.Value));
                // The typed 5 and 6 must land in fields 50 and 21, and both parts of the session
                // location must land in fields 7 and 8; the picked date must land in the due date.
                Assert.Equal(new[] { "2026-03-15", "5", "6", "54.7405", "55.9543" }, new[] { issue.DueDate, fields[50], fields[21], fields[7], fields[8] });
                Assert.Single(issue.Attachments);
            }
        }

        [Fact]
        public void SecondOfflineEditWithAPhotoKeepsTheFirstPhotoQueued()
        {
            using (var app = new AppSession(location: "54.7405,55.9543,5"))
            {
                app.SignIn(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
                SyncTests.Downloaded(app);
                // From here on the device is offline, so both saves are queued instead of sent.
                Environment.SetEnvironmentVariable("DEVICE_OFFLINE", "1");
                foreach (var photo in new[] { "first.jpg", "second.jpg" })
                {
                    // Two differently named pictures make the two queued uploads distinct files.
                    Environment.SetEnvironmentVariable("DEVICE_CAMERA", app.Picture(photo));
                    app.WaitFor("txtViewIssueId TextView \"№: 130\"");
                    app.Run("click txtViewIssueId");
                    app.WaitFor("idIssue_Txt TextView \"№: 130\"");
                    app.Run("click Upload_Photo");
                    app.Run("click UpdateIssue_Button");
                    // Returning to the main screen marks the save as done before the second round
                    // opens the same site.
                    app.WaitFor("activity MainActivity");
                }

                var queued = JsonConvert.DeserializeObject<IssueAttachmentsModel>(app.Database.UpdatedIssues.GetById(130).Json);
                // Both photos must sit in the single queued entry for 130, so the second save
                // added its upload to the first one instead of replacing it.
                Assert.Equal(2, queued.IssueAttachments.Uploads.Count);
                Environment.SetEnvironmentVariable("DEVICE_OFFLINE", null);
                app.Run("broadcast SendServices");
                // The broadcast starts the sender, and the test polls until the queue is empty,
                // for at most 20 seconds.
                SyncTests.Until(() => app.Database.UpdatedIssues.GetList().Count == 0, "sending the edit");
                var api = new ApiClient();
                api.SetUser(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
                // Two attachments on the server show that both queued uploads were sent.
                Assert.Equal(2, api.Issue.GetIssueById(130).IssueAttachments.Attachments.Count);
            }
        }

        [Fact]
        public void SecondEditWithoutAPhotoAfterTheSentPhotoEditIsSent()
        {
            using (var app = new AppSession(location: "54.7405,55.9543,5"))
            {
                app.SignIn(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
                SyncTests.Downloaded(app);
                Environment.SetEnvironmentVariable("DEVICE_CAMERA", app.Picture());
                app.WaitFor("txtViewIssueId TextView \"№: 130\"");
                app.Run("click txtViewIssueId");
                app.WaitFor("idIssue_Txt TextView \"№: 130\"");
                app.Run("click Upload_Photo");
                app.Run("click UpdateIssue_Button");
                // The first edit, with its photo, must be sent before the second edit starts.
                app.WaitForLog("| Обновлено");
                app.WaitFor("activity MainActivity");
                app.Run("click txtViewIssueId");
                // Waiting for the loaded value 3 makes sure the form is filled before 4 is typed.
                app.WaitFor("GreyConteiner_Text_Edit EditText \"3\"");
                app.Run("type GreyConteiner_Text_Edit 4");
                app.Run("click UpdateIssue_Button");
                // Splitting on the prefix gives three parts once two notifications have been
                // logged, one for each edit.
                SyncTests.Until(() => app.Log.Split("NOTIFY: ПК - ").Length == 3, "sending the second edit");

                Assert.DoesNotContain("Возникла ошибка", app.Log);
                var api = new ApiClient();
                api.SetUser(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
                // Field 41 on the server must hold the value typed in the second edit.
                Assert.Equal("4", Convert.ToString(api.Issue.GetIssueById(130).IssueAttachments.CustomFields.First(f => f.Id == 41).Value));
            }
        }

        [Fact]
        public void EditorWithNeitherNetworkNorStoredCopyCloses()
        {
            // Starts offline with a stored user, but with no download and so no stored copy of the
            // site.
            using (var app = new AppSession(offline: true, before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4, false)))
            {
                app.WaitFor("activity MainActivity");

                // The start command's own output must carry the no-connection message, and the
                // screen that follows must be the main activity, so the editor closed itself.
                Assert.Contains("Нет интернет соединения", app.Run("start EditInspectorIssueActivity IntentItemId=130"));
                Assert.Contains("activity MainActivity", app.Run("screen"));
            }
        }
    }
}
