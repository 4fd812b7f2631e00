/*
 * Creates and edits issues as the inspector. Photos are uploaded first, and their tokens ride
 * inside the issue model. The issue is then found again by subject search or by id, and its
 * attachment URLs are downloaded so the bytes can be compared with those sent. Refused input (an
 * empty upload, an unknown project or an unknown issue id) must surface the server's status rather
 * than a success.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using MapCheck.Core.Framework.Api;
using MapCheck.Core.Framework.Api.Models;
using RestSharp;
using Xunit;

namespace MapCheck.Tests.Api
{
    /// <summary>
    /// Adding and editing sites with photos, read back through the core.
    /// </summary>
    public class ApiIssueWriteTests : IClassFixture<ServerFixture>
    {
        private readonly ApiClient api = new ApiClient();

        public ApiIssueWriteTests(ServerFixture server)
        {
            api.SetUser(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
        }

        /// <summary>
        /// Asserts Created before returning, so a failed upload stops the test here instead of
        /// showing up later as a missing attachment.
        /// </summary>
        private UploadModel Upload(byte[] bytes, string name)
        {
            var result = api.Upload.UploadFile(bytes);
            Assert.Equal(HttpStatusCode.Created, result.StatusCod);
            return new UploadModel { Token = result.Upload.Token, FileName = name, ContentType = "image/jpeg", Path = "/storage/" + name };
        }

        private byte[] Download(string url) => ApiClient.GetBaseReuest(url, Method.GET).RawBytes;

        [Fact]
        public void AddedIssueComesBackWithItsPhoto()
        {
            var photo = new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };
            // As the add-site screen builds it: counts as numbers, the fields repeated under issue.issue.
            var fields = new List<AddCustomFieldItem>
            {
                new AddCustomFieldItem { Id = 33, Value = "54.7301" },
                new AddCustomFieldItem { Id = 34, Value = "55.9501" },
                new AddCustomFieldItem { Id = 25, Value = "Да" },
                new AddCustomFieldItem { Id = 21, Value = 3 },
                new AddCustomFieldItem { Id = 57, Value = null }
            };
            var model = new AddIssueModel
            {
                AddIssue = new AddModel
                {
                    Subject = "г Уфа, ул Тестовая, д 1",
                    StatusId = 7,
                    PriorityId = 2,
                    TrackerId = 1,
                    ProjectId = 1,
                    DueDate = "2026-12-14",
                    StartDate = "2026-12-14",
                    CustomFields = fields,
                    Issue = new AddIssue { CustomFields = fields },
                    Uploads = new List<UploadModel> { Upload(photo, "image_1.jpg") }
                }
            };

            Assert.Equal(HttpStatusCode.Created, api.Issue.AddNewIssue(model).StatusCod);

            // The search word is lower case while the subject is capitalised, so this relies on
            // case-insensitive search; Single fails if another issue also matches.
            var found = api.Issue.GetListIssues(25, 1, -1, "тестовая");
            var issue = api.Issue.GetIssueById(found.Issues.Single().Id).IssueAttachments;
            Assert.Equal(7, issue.Status.Id);
            Assert.Equal("Уфа", issue.Progect.Name);
            // Field 21 went out as the integer 3 and is read back as the string "3".
            Assert.Equal("3", issue.CustomFields.Single(f => f.Id == 21).Value);
            Assert.Null(issue.LastCheckupTime);
            var attachment = issue.Attachments.Single();
            Assert.Equal(photo.Length, attachment.FileSize);
            Assert.Equal(photo, Download(attachment.ContentUrl));
            Assert.Equal(photo, Download(attachment.ThumbnailUrl));
            // A project that does not exist is refused.
            model.AddIssue.ProjectId = 999;
            Assert.NotEqual(HttpStatusCode.Created, api.Issue.AddNewIssue(model).StatusCod);
        }

        [Fact]
        public void RefusedUploadKeepsTheServersStatus()
        {
            // An empty body is the refused case: the client must pass the 422 through in StatusCod
            // and leave Upload null rather than throw.
            var result = api.Upload.UploadFile(new byte[0]);

            Assert.Equal((HttpStatusCode)422, result.StatusCod);
            Assert.Null(result.Upload);
        }

        [Fact]
        public void UpdatedIssueKeepsTheEdits()
        {
            // The whole model read from the server is edited in place and sent back, so fields
            // left alone here go back unchanged.
            var model = api.Issue.GetIssueById(101);
            var issue = model.IssueAttachments;
            var photo = new byte[] { 0xFF, 0xD8, 9, 9, 0xFF, 0xD9 };
            // As the inspector's editor sends it: the whole issue, edited, with a new photo.
            issue.Subject = "г Уфа, ул Ленина, д 3а";
            // StatusId and the nested Status.Id are both set to 5 so the sent model does not
            // contradict itself.
            issue.StatusId = 5;
            issue.Status.Id = 5;
            issue.DueDate = "2026-12-20";
            issue.CustomFields.Single(f => f.Id == 21).Value = "7";
            issue.Uploads = new List<UploadModel> { Upload(photo, "image_2.jpg") };

            // UpdateObgectInspector returns the bare HTTP status, not a result model.
            Assert.Equal(HttpStatusCode.OK, api.Issue.UpdateObgectInspector(model));

            var read = api.Issue.GetIssueById(101).IssueAttachments;
            Assert.Equal("г Уфа, ул Ленина, д 3а", read.Subject);
            Assert.Equal(5, read.Status.Id);
            Assert.Equal("2026-12-20", read.DueDate);
            Assert.Equal("7", read.CustomFields.Single(f => f.Id == 21).Value);
            Assert.Equal(photo, Download(read.Attachments.Single().ContentUrl));
            // Sending the same edit again does not add the photo twice; an unknown issue fails.
            Assert.Equal(HttpStatusCode.OK, api.Issue.UpdateObgectInspector(model));
            Assert.Single(api.Issue.GetIssueById(101).IssueAttachments.Attachments);
            // Only the id changes, so the same edit now targets an issue that does not exist.
            issue.Id = 99999;
            Assert.Equal(HttpStatusCode.NotFound, api.Issue.UpdateObgectInspector(model));
        }
    }
}
