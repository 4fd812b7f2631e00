using System;
using System.Linq;
using MapCheck.Core.Framework.Api;
using Xunit;

namespace MapCheck.Tests.App
{
    public class EditTests
    {
        [Fact]
        public void InspectorEditIsSentAndLeavesTheQueue()
        {
            using (var app = new AppSession(location: "54.7405,55.9543,5", before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4)))
            {
                Environment.SetEnvironmentVariable("DEVICE_CAMERA", app.Picture());
                app.WaitFor("txtViewIssueId TextView \"№: 130\"");
                app.Run("click txtViewIssueId");
                app.WaitFor("idIssue_Txt TextView \"№: 130\"");
                app.WaitFor("Latitude_Text_Edit EditText \"54,7405\"");
                app.Run("type BunkerCount_Text_Edit 5");
                app.Run("type BlueConteiner_Text_Edit 6");
                app.Run("click Date_Issue");
                app.Run("date 2026 3 15");
                app.Run("click Upload_Photo");
                app.WaitFor("imgPhoto ImageView [bitmap]");
                app.Run("click UpdateIssue_Button");
                app.WaitForLog("NOTIFY: ПК - ");

                Assert.Contains("NOTIFY: ПК - г Уфа, ул Карла Маркса, д 6 | Обновлено", app.Log);
                Assert.Empty(app.Database.UpdatedIssues.GetList());
                var api = new ApiClient();
                api.SetUser(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
                var issue = api.Issue.GetIssueById(130).IssueAttachments;
                var fields = issue.CustomFields.ToDictionary(f => f.Id, f => Convert.ToString(f.Value));
                Assert.Equal(new[] { "2026-03-15", "5", "6", "54.7405", "55.9543" }, new[] { issue.DueDate, fields[50], fields[21], fields[7], fields[8] });
                Assert.Single(issue.Attachments);
            }
        }
    }
}
