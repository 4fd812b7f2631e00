/*
 * Opens a site's photo full screen from the inspector's editor. The photo is either one just taken
 * on the device or one attached on the server beforehand through ApiClient. Both cases expect a
 * single image whose toolbar counts one of one, and Back returns to the editor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MapCheck.Core.Framework.Api;
using MapCheck.Core.Framework.Api.Models;
using Xunit;

namespace MapCheck.Tests.App
{
    public class PhotoViewerTests
    {
        // A photo not yet sent is read through the app's file provider; one on the server is
        // downloaded with the user's credentials.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PhotoOpensFullScreen(bool onServer)
        {
            using (var app = new AppSession(location: "54.7405,55.9543,5", before: Given.User(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword, 4)))
            {
                Environment.SetEnvironmentVariable("DEVICE_CAMERA", app.Picture());
                if (onServer)
                {
                    var api = new ApiClient();
                    api.SetUser(ServerFixture.InspectorLogin, ServerFixture.InspectorPassword);
                    var issue = api.Issue.GetIssueById(130);
                    // UploadFile returns a token, and the issue update that follows refers to that
                    // token, making site.jpg the only upload on 130 before the editor opens.
                    var token = api.Upload.UploadFile(File.ReadAllBytes(app.Picture("site.jpg"))).Upload.Token;
                    issue.IssueAttachments.Uploads = new List<UploadModel> { new UploadModel { Token = token, FileName = "site.jpg", ContentType = "image/jpeg" } };
                    api.Issue.UpdateObgectInspector(issue);
                }
                app.WaitFor("txtViewIssueId TextView \"№: 130\"");
                app.Run("click txtViewIssueId");
                app.WaitFor("idIssue_Txt");
                if (!onServer)
                    app.Run("click Upload_Photo");
                app.WaitFor("imgPhoto ImageView [bitmap]");
                app.Run("click imgPhoto");

                // There is exactly one photo either way, so the viewer's toolbar counts one of
                // one.
                Assert.Contains("toolbar Toolbar \"1 из 1\"", app.WaitFor("image PhotoView [bitmap]"));
                app.Run("back");
                app.WaitFor("activity EditInspectorIssueActivity");
            }
        }
    }
}
