/*
 * Sends one stored issue update, with its attachments, to the server as a background job queued
 * under job id 6. OnHandleWork needs a stored user and a connection. SendUpdateIssue then loads
 * the row from UpdatedIssues, turns each attached photo into an upload token and posts the update.
 * A 200 OK removes the row; any failure writes it back with the tokens gained so far. The upload
 * helpers follow the same steps as those in OneIssueSendService, and both services use the same
 * database file.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using MapCheck.Core.Framework.Api;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Core.Framework.Database.DAL;
using MapCheck.Core.Framework.Helpers;
using MapCheck.Droid.BroadcastRecevers;
using MapCheck.Droid.Framework.Helpers;
using Newtonsoft.Json;
using Path = System.IO.Path;

namespace MapCheck.Droid.Services
{
    [Service(Permission = "android.permission.BIND_JOB_SERVICE", Exported = true)]
    [IntentFilter(new[] { "com.example.mapcheck.OneIssueUpdateService" })]
    public class OneIssueUpdateService : JobIntentService
    {
        private ApiClient ApiClient;
        public const String IntentAddIssueId = "IntentAddIssueId";
        public const String IntentIssueSubject = "IntentIssueSubject";
        static int JOB_ID = 6;
        // Opened on first access; it is the same database file as OneIssueSendService uses, but a
        // separate instance.
        private static MapCheck.Core.Framework.Database.DAL.Database database;
        public static MapCheck.Core.Framework.Database.DAL.Database Database
        {
            get
            {
                if (database != null)
                {
                    return database;
                }

                string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string dbPath = Path.Combine(folder, "mep_check.db3");
                database = new MapCheck.Core.Framework.Database.DAL.Database(dbPath);
                return database;
            }
        }

        private static bool IsInternet
        {
            get
            {
                return Plugin.Connectivity.CrossConnectivity.Current.IsConnected;
            }
        }

        public static void EnqueueWork(Context context, Intent intent)
        {
            var jClass = Java.Lang.Class.FromType(typeof(OneIssueUpdateService));
            EnqueueWork(context, jClass, JOB_ID, intent);
        }

        protected override void OnHandleWork(Intent intent)
        {
            // Without a stored user or a connection, the job returns before reading the intent,
            // and the row in UpdatedIssues is left unchanged.
            var user = Database.User.Get();
            if (user == null || !IsInternet)
            {
                return;
            }

            ApiClient = new ApiClient();
            ApiClient.SetUser(user.Login, user.Password);

            // A missing id extra reads as 0 and is passed on; SendUpdateIssue does nothing unless
            // it finds a row with JSON for the id.
            var id = intent.GetIntExtra(IntentAddIssueId, 0);
            var subject = intent.GetStringExtra(IntentIssueSubject);
            SendUpdateIssue(id, subject);
        }

        private void SendUpdateIssue(int id, string subject)
        {
            var issue = Database.UpdatedIssues.GetById(id);
            // Nothing is sent or shown for an unknown id or empty JSON, so both notifications
            // appear only for rows found with JSON.
            if (issue != null && !string.IsNullOrEmpty(issue.Json))
            {
                SendStartNotification("Обновленеи КП:", subject, "ACTION_NOTIFICATION");

                var issueModel = JsonConvert.DeserializeObject<IssueAttachmentsModel>(issue.Json);

                // Uploads can be null for an update without attachments, and then the token step
                // is skipped.
                if (issueModel.IssueAttachments.Uploads != null)
                {
                    foreach (var item in issueModel.IssueAttachments.Uploads)
                    {
                        var token = GetToken(item);
                        item.Token = token;
                    }
                }
                

                string title;
                try
                {
                    // With attachments, the update is posted only when every photo has a valid
                    // server token; without attachments it is posted directly. In both branches
                    // only 200 OK counts as success.
                    if (issueModel.IssueAttachments.Uploads != null)
                    {
                        if (IsValidePhotos(issueModel.IssueAttachments.Uploads))
                        {
                            var result = ApiClient.Issue.UpdateObgectInspector(issueModel);
                            if (result == System.Net.HttpStatusCode.OK)
                            {
                                // The row is deleted as soon as the server accepts the update, and
                                // the finally block below skips writing it back because SendType
                                // is Send.
                                Database.UpdatedIssues.RemoveById(issue.Id);
                                issue.SendType = (int)SendType.Send;
                            }
                            else
                            {
                                issue.SendType = (int)SendType.ErrorSend;
                            }
                        }
                        else
                        {
                            issue.SendType = (int)SendType.ErrorSend;
                        }
                    }
                    else
                    {
                        var result = ApiClient.Issue.UpdateObgectInspector(issueModel);
                        if (result == System.Net.HttpStatusCode.OK)
                        {
                            Database.UpdatedIssues.RemoveById(issue.Id);
                            issue.SendType = (int)SendType.Send;
                        }
                        else
                        {
                            issue.SendType = (int)SendType.ErrorSend;
                        }
                    }
                }

                catch
                {
                    issue.SendType = (int)SendType.ErrorSend;
                }
                finally
                {
                    // A failed send is queued again and keeps its tokens, because uploaded photo
                    // files have already been deleted.
                    if (issue.SendType != (int)SendType.Send)
                    {
                        issue.Json = JsonConvert.SerializeObject(issueModel);
                        Database.UpdatedIssues.InsertOrReplace(issue);
                    }
                }

                // The result text depends only on SendType, which is Send after a 200 and
                // ErrorSend on every other path.
                title = issue.SendType == (int)SendType.Send ? "Обновлено" : "Возникла ошибка отправится при наличии стабильного интернет соединения";
                SendStartNotification("ПК - " + subject, title, "ACTION_NOTIFICATION");
            }

        }

        // The rule is the same as in the send service: one empty or rooted token fails the whole
        // batch, and an empty list passes.
        private bool IsValidePhotos(System.Collections.Generic.List<UploadModel> photos)
        {
            foreach (var item in photos)
            {
                if (Path.IsPathRooted(item.Token) || string.IsNullOrEmpty(item.Token))
                {
                    return false;
                }
            }

            return true;
        }

        // Worked example: Token "" with Path "/files/a.jpg" uploads that file and returns the
        // server token. Token "/files/a.jpg" is rooted and is uploaded the same way. Token "abc"
        // is returned unchanged. With neither Path nor Token, the empty token comes back empty.
        private string GetToken(UploadModel model)
        {
            if (string.IsNullOrEmpty(model.Token))
            {
                if (string.IsNullOrEmpty(model.Path))
                {
                    return UploadPhotoCheck(model.Token);
                }

                return UploadPhotoCheck(model.Path);
            }
            if (Path.IsPathRooted(model.Token))
            {
                return UploadPhotoCheck(model.Token);
            }

            return model.Token;
        }

        // The photo file is deleted only once a token comes back, so a failed upload keeps the
        // file; errors give an empty string.
        public string UploadPhotoCheck(string path)
        {
            try
            {
                var value = UploadProto(path);
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch
                    {

                    }
                    return value;
                }

                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
        public string UploadProto(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return string.Empty;
                }

                var imageBytes = GetBytesPhoto(path);

                var result = ApiClient.Upload.UploadFile(imageBytes);
                // Both 200 and 201 count as a successful upload; any other status, or an
                // exception, gives an empty token.
                if (result.StatusCod == System.Net.HttpStatusCode.OK || result.StatusCod == System.Net.HttpStatusCode.Created)
                {
                    return result.Upload.Token;
                }

                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        private byte[] GetBytesPhoto(string path)
        {
            try
            {
                // Resizes toward 750x500 before encoding as JPEG at quality 100; the bitmap is
                // disposed when the try block ends, and null is returned on failure.
                using var b = BitmapHelper.LoadAndResizeBitmap(path, 750, 500);
                byte[] bytes;
                using (MemoryStream stream = new MemoryStream())
                {
                    b.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                    bytes = stream.ToArray();
                    stream.Dispose();
                }
                return bytes;
            }
            catch
            {
                return null;
            }
        }

        // Broadcasts the title and body to NotificationReceiver under the fixed id 13, the same id
        // the send service uses.
        private void SendStartNotification(string title, string body, string action)
        {
            var intent = new Intent(this, typeof(NotificationReceiver));
            intent.SetAction(action);
            intent.PutExtra("title", title);
            intent.PutExtra("body", body);
            intent.PutExtra("notification_id", 13);
            this.SendBroadcast(intent);
        }
    }
}
