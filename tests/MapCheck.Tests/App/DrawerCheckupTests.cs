/*
 * Starts the drawer-checkup screen directly by class name, with intent extras for site 102. It
 * adds one photo to each side through a confirm dialog, picks an event type and saves. It then
 * checks the server's latest checkup for 102 against the session location.
 */
using System;
using Xunit;

namespace MapCheck.Tests.App
{
    /// <summary>The drawer-checkup screen, started by its class name as the system would.</summary>
    public class DrawerCheckupTests
    {
        [Fact]
        public void CheckupUploadsEachPhotoAndIsSentAtOnce()
        {
            using (var app = new AppSession(location: CheckupTests.Here))
            {
                app.SignIn(ServerFixture.CrewLogin, ServerFixture.CrewPassword);
                Environment.SetEnvironmentVariable("DEVICE_CAMERA", app.Picture());
                app.Run("start EditDrawerIssueActivity IntentItemId=102 IntentIssueSubject=Гоголя IntentIssueComment=Въезд");
                // The latitude is shown as 54,73 with a comma, although the session location uses
                // a dot.
                app.WaitFor("editIssue_TxtView_Latitude EditText \"54,73\"");
                foreach (var side in new[] { "After", "Before" })
                {
                    app.Run("click layoutPhoto" + side);
                    app.WaitFor("| Отмена | Ок");
                    app.Run("dialog positive");
                    // The loop moves to the next side only after this side's list holds exactly
                    // one photo.
                    app.WaitFor("editIssue_RecicleView_Photo" + side + " RecyclerView (1 items)");
                }
                app.Run("select editIssue_Spinner_eventType 3");
                app.Run("click EditIssueButton");
                // Answering the save dialog with its negative button still leads to the success
                // toast awaited below.
                app.Run("dialog negative");

                app.WaitForLog("TOAST: Изменения успешно внесены");
                var last = CheckupTests.LastCheckup(102).Checkup;
                Assert.Equal(("54.73", "55.95"), (last.Latitude, last.Longitude));
                Assert.EndsWith(".jpg", last.UrlImageBefore);
                Assert.EndsWith(".jpg", last.UrlImageAfter);
            }
        }
    }
}
