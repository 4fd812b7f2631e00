/*
 * Sends one new issue stored on the device to the server as a background job queued under job id
 * 5. OnHandleWork needs a stored user and a connection, then hands the issue id and subject to
 * SendAddIssue. SendAddIssue loads the saved row and swaps each attached photo for an upload
 * token. It posts the issue when every token is valid and records the result in SendType. Photos
 * are uploaded as resized JPEGs, and each local file is deleted once its token comes back.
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
    [IntentFilter(new[] { "com.example.mapcheck.OneIssueSendService" })]
    public class OneIssueSendService : JobIntentService
    {
        private ApiClient ApiClient;
        public const String IntentAddIssueId = "IntentAddIssueId";
        public const String IntentIssueSubject = "IntentIssueSubject";
        static int JOB_ID = 5;
        // Created on first access; OneIssueUpdateService opens its own instance on the same
        // database file.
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
            var jClass = Java.Lang.Class.FromType(typeof(OneIssueSendService));
            EnqueueWork(context, jClass, JOB_ID, intent);
        }

        protected override void OnHandleWork(Intent intent)
        {
            // With no stored user or no connection the job ends at once, leaving the row untouched
            // and showing no notification.
            var user = Database.User.Get();
            if (user == null || !IsInternet)
            {
                return;
            }
            ApiClient = new ApiClient();
            ApiClient.SetUser(user.Login, user.Password);

            var id = intent.GetIntExtra(IntentAddIssueId, 0);
            var subject = intent.GetStringExtra(IntentIssueSubject);
            // A missing extra reads as 0, and 0 ends the job without sending.
            if (id == 0)
            {
                return;
            }
            SendAddIssue(id, subject);
        }

        private void SendAddIssue(int id, string subject)
        {
            var issue = Database.AddIssue.GetById(id);
            // The start notification goes out before the JSON check, so an issue with empty JSON
            // shows it but never gets a result notification.
            SendStartNotification("Добавление КП:", subject, "ACTION_NOTIFICATION");

            if (string.IsNullOrEmpty(issue.Json))
            {
                return;
            }
            var issueModel = JsonConvert.DeserializeObject<AddIssueModel>(issue.Json);

            // Tokens are resolved before the try block; upload failures come back as empty tokens
            // because UploadPhotoCheck catches them.
            foreach (var item in issueModel.AddIssue.Uploads)
            {
                var token = GetToken(item);
                item.Token = token;
            }

            string title;
            try
            {
                if (IsValidePhotos(issueModel.AddIssue.Uploads))
                {
                    var result = ApiClient.Issue.AddNewIssue(issueModel);
                    // Only 201 Created counts as sent. Any other status, an invalid photo token or
                    // an exception marks the issue ErrorSend.
                    if (result.StatusCod == System.Net.HttpStatusCode.Created)
                    {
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

            catch
            {
                issue.SendType = (int)SendType.ErrorSend;
            }
            finally
            {
                // This runs on every outcome so that tokens already obtained are saved with the
                // row. The uploaded photo files are already deleted, so a later resend depends on
                // these tokens.
                issue.Json = JsonConvert.SerializeObject(issueModel);
                Database.AddIssue.Update(issue);
            }

            title = issue.SendType == (int)SendType.Send ? "Отправлен" : "Возникла ошибка отправится при наличии стабильного интернет соединения";
            SendStartNotification("ПК - " + subject, title, "ACTION_NOTIFICATION");
        }

        // A token that is empty, or is still a rooted local path, means that photo did not upload;
        // an empty list passes.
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

        // A missing token with a path uploads the file at that path. A rooted token is a local
        // file path still waiting for upload and is uploaded too. Any other token counts as a
        // server token and is kept. With neither a token nor a path, the empty token is passed on
        // and comes back empty.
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

        // The local file is deleted only after the server returns a token; a failed delete is
        // ignored and the token is still returned.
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
                // Both 200 and 201 are accepted for an upload, unlike the 201-only check for the
                // issue itself.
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
                // The photo is scaled down toward 750x500 with BitmapHelper's sample-size rule,
                // then compressed as JPEG at quality 100; any failure gives null.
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

        // Every broadcast from this service carries notification id 13, the same id
        // OneIssueUpdateService uses.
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
