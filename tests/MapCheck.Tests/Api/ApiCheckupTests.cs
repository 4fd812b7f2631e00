/*
 * Posts checkups as the crew account and reads them back. Small uploads supply the photo tokens,
 * and each model is sent twice to see the duplicate refused with checkup_already_created. The
 * stored record is checked through the issue list and ApiCheckup.GetLastCheckup, with the mobile
 * timestamp returned in day.month.year order. The class shares one server fixture, so issues 104,
 * 106 and 110 must have no checkup when their tests begin.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using MapCheck.Core.Framework.Api;
using MapCheck.Core.Framework.Api.ApiClasses;
using MapCheck.Core.Framework.Api.Models;
using Xunit;

namespace MapCheck.Tests.Api
{
    /// <summary>
    /// Cleanups and obstacle reports sent by a crew, as the checkup screens build them.
    /// </summary>
    public class ApiCheckupTests : IClassFixture<ServerFixture>
    {
        private readonly ApiClient api = new ApiClient();

        public ApiCheckupTests(ServerFixture server)
        {
            api.SetUser(ServerFixture.CrewLogin, ServerFixture.CrewPassword);
        }

        /// <summary>
        /// Uploads a five-byte body whose middle byte is b, so every call sends different content.
        /// The token is wrapped in an UploadModel whose name carries b, and the stored image URLs
        /// are later matched on that name.
        /// </summary>
        private UploadModel Upload(byte b)
        {
            var token = api.Upload.UploadFile(new byte[] { 0xFF, 0xD8, b, 0xFF, 0xD9 }).Upload.Token;
            return new UploadModel { Token = token, FileName = $"image_{b}.jpg", ContentType = "image/jpeg", Path = $"/storage/image_{b}.jpg" };
        }

        [Fact]
        public void CleanupIsStoredOnceAndBecomesTheLastCheckup()
        {
            var model = new AddCheckupModel
            {
                IssueId = "104",
                Checkup = new Checkup { Latitude = "54.7123", Longitude = "55.9504", CreateInMobile = "2026.12.14 07:05:09", EventType = "bunker", RemovalRequired = "false" },
                PhotoBefore = Upload(1),
                PhotoAfter = Upload(2)
            };

            var first = api.Chechup.AddChechup(model);
            var again = api.Chechup.AddChechup(model);

            Assert.Equal((HttpStatusCode.OK, "ok"), (first.StatusCod, first.Status));
            // A duplicate still answers HTTP OK; the refusal shows only in Status and Error.
            Assert.Equal((HttpStatusCode.OK, "error", "checkup_already_created"), (again.StatusCod, again.Status, again.Error));
            Assert.Equal("14.12.2026 07:05:09", api.Issue.GetListIssues(25, 1, -1, "104").Issues.Single().LastCheckupTime);
            var last = ApiCheckup.GetLastCheckup(104);
            Assert.Equal(HttpStatusCode.OK, last.StatusCod);
            Assert.Equal(104, last.Checkup.IssueId);
            Assert.Equal("14.12.2026 07:05:09", last.Checkup.CreateDate);
            Assert.EndsWith("/image_1.jpg", last.Checkup.UrlImageBefore);
            // Downloading the after-image and comparing its bytes shows that the upload made with
            // middle byte 2 was stored as the after photo, not merely named so.
            Assert.Equal(new byte[] { 0xFF, 0xD8, 2, 0xFF, 0xD9 }, ApiClient.GetBaseReuest(last.Checkup.UrlImageAfter, RestSharp.Method.GET).RawBytes);
        }

        [Fact]
        public void ObstacleReportIsStored()
        {
            var model = new ChekupBarrierModel
            {
                IssueId = 106,
                Chechup = new Chechup { Latitude = "54.72", Longitude = "55.96", CreateInMobile = "2026.12.14 08:00:00", DriverName = "Олег Сидоров", BarrierComment = "Машина у баков" },
                Attachments = new List<UploadModel> { Upload(3) }
            };

            var result = api.Chechup.AddBarierChechup(model);

            Assert.Equal((HttpStatusCode.OK, "ok"), (result.StatusCod, result.Status));
            Assert.Equal("checkup_already_created", api.Chechup.AddBarierChechup(model).Error);
            Assert.Equal("14.12.2026 08:00:00", ApiCheckup.GetLastCheckup(106).Checkup.CreateDate);
            // The same model pointed at an issue that does not exist must come back NotFound.
            model.IssueId = 99999;
            Assert.Equal(HttpStatusCode.NotFound, api.Chechup.AddBarierChechup(model).StatusCod);
        }

        [Fact]
        public void NoLastCheckupBeforeTheFirst()
        {
            Assert.Equal(HttpStatusCode.NotFound, ApiCheckup.GetLastCheckup(110).StatusCod);
        }
    }
}
