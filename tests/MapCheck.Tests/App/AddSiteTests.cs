/*
 * Drives the app on a test device through the add-site screen. Each test opens an AppSession with
 * a fixed GPS fix and an inspector stored beforehand, then sends screen commands and waits for
 * text on the screen or in the device log. The first test follows a site to the server and reads
 * it back through the API client. The others check the fallback choices when projects cannot be
 * read, and the distance limit between user and site.
 */
using System;
using System.Linq;
using MapCheck.Core.Framework.Api;
using Xunit;

namespace MapCheck.Tests.App
{
    public class AddSiteTests
    {
        [Fact]
        public void InspectorAddsASiteThatReachesTheServerWithItsPhoto()
        {
            using (var app = new AppSession(location: "54.7232,55.9288,5", before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4)))
            {
                // Points the device camera at the picture the session writes under its temporary
                // home.
                Environment.SetEnvironmentVariable("DEVICE_CAMERA", app.Picture());
                app.WaitFor("activity MainActivity");
                app.Run("menu add");
                // The GPS fix places the site; the geocoder names the nearest address.
                app.WaitFor("labelCoord TextView \"г Уфа, ул Ленина, д 3\"");
                app.Run("click btnYes");
                app.Run("type txtCountBunker 2");
                app.Run("type txtCountBlueConteiner 3");
                app.Run("type txtCountGreyConteiner 4");
                app.Run("select spSchedule 1");
                app.Run("select spHardCoating 1");
                app.Run("select spFencing 2");
                app.Run("click uploadPhoto");
                app.WaitFor("imgPhoto ImageView [bitmap]");
                app.Run("click btn_Add");
                app.WaitForLog("NOTIFY: ПК - г Уфа, ул Ленина, д 3 | Отправлен");

                // The notification is awaited first, so the local row is checked only after the
                // send has finished.
                Assert.Equal(1, app.Database.AddIssue.Get().Single().SendType);
                var api = new ApiClient();
                api.SetUser(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
                // The server numbers it after the seed's last issue, 130.
                var issue = api.Issue.GetIssueById(131).IssueAttachments;
                Assert.Equal(("г Уфа, ул Ленина, д 3", "Уфа", 7), (issue.Subject, issue.Progect.Name, issue.StatusId));
                var fields = issue.CustomFields.ToDictionary(f => f.Id, f => Convert.ToString(f.Value));
                // Each id is paired with the value expected from the form: the GPS fix for 33 and
                // 34, then the typed counts, then the spinner answers. Going by the items "Не
                // выбрано", "Да", "Нет", index 1 gives Да and index 2 gives Нет, so spFencing 2
                // yields Нет. The city and street come from the geocoded address.
                Assert.Equal(new[] { "54.7232", "55.9288", "3", "4", "2", "Да", "Нет", "Да", "Уфа", "ул Ленина" },
                    new[] { 33, 34, 21, 41, 50, 30, 26, 25, 57, 58 }.Select(id => fields[id]));
                var photo = ApiClient.GetBaseReuest(issue.Attachments.Single().ContentUrl, RestSharp.Method.GET).RawBytes;
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, photo.Take(2));
            }
        }

        [Fact]
        public void FormOffersItsChoicesWhenTheProjectsCannotBeRead()
        {
            using (var app = new AppSession(location: "54.7232,55.9288,5", before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4)))
            {
                app.WaitFor("activity MainActivity");
                // Nothing listens there: the projects' request fails as on a lost connection.
                Environment.SetEnvironmentVariable("MAPCHECK_SERVER", "http://127.0.0.1:9");
                app.Run("menu add");
                app.WaitFor("activity AddIssueActivity");
                app.Run("click btnYes");

                app.WaitFor("spSchedule MaterialSpinner \"Не выбрано\" items: \"Не выбрано\", \"Да\", \"Нет\"");
            }
        }

        [Fact]
        public void SiteMustBeWithin150MetresOfTheUser()
        {
            using (var app = new AppSession(location: "54.7232,55.9288,5", before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4)))
            {
                app.WaitFor("activity MainActivity");
                app.Run("menu add");
                app.WaitFor("labelCoord TextView \"г Уфа, ул Ленина, д 3\"");

                // Dragging the map 2.6 km away moves the site there: its address, and a refusal.
                app.Run("camera 54.7272 55.9690");
                app.WaitFor("labelCoord TextView \"г Уфа, ул Комсомольская, д 5\"");
                app.Run("click btnCancel");
                app.Run("click btnYes");
                // The refusal must appear with no address field on screen, so the form itself was
                // not opened.
                Assert.DoesNotContain("txtAdress", app.WaitFor("msgLabel TextView \"Подойдите ближе к контейнерной площадке\""));
                app.Run("click btnCancel");

                // About 100 m from the user the form opens.
                app.Run("camera 54.7241 55.9288");
                app.Run("click btnYes");
                app.WaitFor("txtAdress");
            }
        }
    }
}
