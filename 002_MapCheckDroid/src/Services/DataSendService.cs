/*
 * Uploads locally queued work to the server as a background job: new issues and issue updates for
 * inspector and implementer users, and checkups for any other role. Each run loads the stored user
 * and stops when there is no user or no connection. Otherwise it sends pending records, stamps
 * SettingDateSend and raises SyncChanged. Every record keeps its request as JSON. Photos inside it
 * are uploaded first, each local path is swapped for a server token, and the request is sent only
 * when every photo has a token. Outcomes are written back to the record's SendType and JSON so
 * failed items are retried on a later run, and progress is broadcast to NotificationReceiver.
 */
using Android.App;
using Android.Content;
using Android.OS;
using MapCheck.Core.Framework.Api;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Core.Framework.Database.DAL;
using MapCheck.Core.Framework.DomainModel;
using MapCheck.Core.Framework.Helpers;
using MapCheck.Droid.Activitys;
using MapCheck.Droid.BroadcastRecevers;
using MapCheck.Droid.Framework.Helpers;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MapCheck.Droid.Services
{
    /// <summary>
    /// Exported, but only callers holding BIND_JOB_SERVICE can bind to it, which is the permission
    /// JobIntentService needs when the system runs it as a job.
    /// </summary>
    [Service(Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
    [IntentFilter(new string[]
    {
    "example.checkup.DataSendService"
    })]
    public class DataSendService: Android.Support.V4.App.JobIntentService
    {
        // Created for each run in OnHandleWork with the stored user's login and password; the
        // upload and add methods below rely on it being set before they run.
        private ApiClient ApiClient;
        // Backing field for Database, opened on first access and then shared by every instance and
        // static call of this class.
        private static Database database;
        // Job id handed to EnqueueWork; DataUpdateService uses 3, which keeps the two jobs apart.
        private static int JOB_ID = 2;
        private static bool IsInternet { get { return CrossConnectivity.Current.IsConnected; } }

        // Starts with an empty delegate so the Invoke at the end of OnHandleWork works when nobody
        // has subscribed.
        public static event EventHandler SyncChanged = delegate { };
        public static Database Database
        {
            get
            {
                if (database != null) return database;

                var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                // DataUpdateService opens a Database on this same file name in the same folder,
                // through its own static field.
                var path = Path.Combine(folder, "mep_check.db3");
                database = new Database(path);
                return database;
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // SettingLoadSend holds "True" from creation until OnDestroy resets it to "False",
            // recording whether the service is alive.
            Database.Setting.InsertOrReplace("SettingLoadSend", true.ToString());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Database.Setting.InsertOrReplace("SettingLoadSend", false.ToString());
        }

        // Sets an alarm for DataReceiver five minutes ahead under UPDATE_SEND_DATA_ID on every
        // call, before the current run is queued with JOB_ID 2.
        public static void EnqueueWork(Context context, Intent intent)
        {
            var timer = DateTime.Now.AddMinutes(5);
            var ticks = GetTicks(timer);
            AlarmManagerHelper.SetAlarmNotification<DataReceiver>(context, BootReceiver.UPDATE_SEND_DATA_ID, ticks, "SendServices");
            Java.Lang.Class cls = Java.Lang.Class.FromType(typeof(DataSendService));
            EnqueueWork(context, cls, JOB_ID, intent);

        }

        // Converts a local DateTime to Unix epoch milliseconds for the alarm by printing it and
        // parsing it back, which attaches the device's local offset; the default string format
        // drops fractions of a second.
        private static long GetTicks(DateTime dateTime)
        {
            var offset = DateTimeOffset.Parse(dateTime.ToString());
            long unixTime = offset.ToUnixTimeMilliseconds();
            return unixTime;
        }

        protected override void OnHandleWork(Intent intent)
        {
            // With no stored user the run ends before any queue is read or any setting written.
            var user = Database.User.Get();

            if (user == null) return;

            ApiClient = new ApiClient();
            ApiClient.SetUser(user.Login, user.Password);

            // Nonzero marks a manual upload; the extra's key is the string form of the
            // Resource.Id.upload integer, and 0 is the default when it is absent.
            var manualUpload = intent.GetIntExtra(Resource.Id.upload.ToString(), 0);


            // The client is already built here, but while offline nothing is sent and no send date
            // is recorded.
            if (!IsInternet)
                return;

            // Added issues are sent before updated ones.
            if (user.RoleId == (int)RoleType.Inspector || user.RoleId == (int)RoleType.Implementer)
            {
                SendAddIssue();
                SendUpdateIssue();
            }
            else
                SendCheckups();

            // Stamped once the sends return, whether or not individual items failed, in the same
            // format DataUpdateService uses for its own date setting.
            Database.Setting.InsertOrReplace("SettingDateSend", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));

            if (manualUpload != 0)
            {
                // After a manual upload, an alarm for the update service is set with the current
                // SystemClock.ElapsedRealtime value under the StartConnect request id, the same id
                // DataUpdateService.EnqueueWork uses.
                AlarmManagerHelper.SetAlarmNotification<DataReceiver>(this, (int)RequestAlarmType.StartConnect, SystemClock.ElapsedRealtime(), "UpdateDataServices");
            }

            SyncChanged.Invoke(this, EventArgs.Empty);
        }

        #region Update Checkups

        // Sends edited issues from UpdatedIssues, each stored as an IssueAttachmentsModel whose
        // Uploads list may be null.
        private void SendUpdateIssue()
        {
            var issues = Database.UpdatedIssues.GetList();
            // Skips items whose SendType is Send; successfully sent updates are deleted instead of
            // being marked.
            var list = issues.Where(e => e.SendType != (int)SendType.Send).ToList();

            foreach (var item in list)
            {
                if (!string.IsNullOrEmpty(item.Json))
                {
                    // Sends the starting 0-of-N notification once, before the first item; items
                    // with empty Json still count in N but get no progress step.
                    if (list.IndexOf(item) == 0)
                        OnProgress("Отправка обновленных КП", "0 из " + list.Count, (int)NotificationType.SendIssue, list.Count, 0);

                    var model = JsonConvert.DeserializeObject<IssueAttachmentsModel>(item.Json);
                    // Each photo gets its token from GetToken, which uploads the file when needed;
                    // a null Uploads list is treated as empty.
                    foreach (var photo in model.IssueAttachments.Uploads ?? new List<UploadModel>())
                    {
                        var token = GetToken(photo);
                        photo.Token = token;
                    }

                    try
                    {
                        // Without photos the update is sent at once. With photos it is sent only
                        // when every photo has a server token; otherwise the item is marked as an
                        // error and retried on a later run.
                        if (model.IssueAttachments.Uploads == null || IsValidePhotos(model.IssueAttachments.Uploads))
                        {
                            // Sends through the static client on SplashScreen rather than the
                            // ApiClient field built in OnHandleWork, and counts only 200 OK as
                            // success.
                            var rps = SplashScreen.ApiClient.Issue.UpdateObgectInspector(model);
                            if (rps == System.Net.HttpStatusCode.OK)
                            {
                                // Removing the row and setting SendType to Send keeps the finally
                                // block from writing it back.
                                Database.UpdatedIssues.RemoveById(item.Id);
                                item.SendType = (int)SendType.Send;
                            }
                            else
                                item.SendType = (int)SendType.ErrorSend;
                        }
                        else
                            item.SendType = (int)SendType.ErrorSend;
                    }
                    catch
                    {
                        item.SendType = (int)SendType.ErrorSend;
                    }
                    finally
                    {
                        // A failed send is queued again with its tokens.
                        if (item.SendType != (int)SendType.Send)
                        {
                            item.Json = JsonConvert.SerializeObject(model);
                            Database.UpdatedIssues.InsertOrReplace(item);
                        }
                    }

                    // Progress counts in the filtered list, as the starting notification does.
                    var val = list.IndexOf(item) + 1;
                    OnProgress("Отправка обновленных КП", val + " из " + list.Count, (int)NotificationType.SendIssue, list.Count, val);
                }
            }
        }
        #endregion

        #region Add Checkups

        // Sends issues created on the device; unlike updates, sent rows are kept and marked Send,
        // and the filter skips them on later runs.
        private void SendAddIssue()
        {
            var issues = Database.AddIssue.Get();
            var list = issues.Where(e => e.SendType != (int)SendType.Send).ToList();

            foreach (var item in list)
            {
                // The first pending item triggers the 0-of-N notification even when its Json is
                // empty.
                if (list.IndexOf(item) == 0)
                    OnProgress("Отправка добавленных КП", "0 из " + list.Count, (int)NotificationType.SendIssue, list.Count, 0);

                AddIssueModel model;
                if (!string.IsNullOrEmpty(item.Json))
                {
                    model = JsonConvert.DeserializeObject<AddIssueModel>(item.Json);
                    foreach (var photo in model.AddIssue.Uploads)
                    {
                        var token = GetToken(photo);
                        photo.Token = token;
                    }

                    try
                    {
                        // Every upload must hold a server token; an empty Uploads list passes.
                        if (IsValidePhotos(model.AddIssue.Uploads))
                        {
                            var rps = ApiClient.Issue.AddNewIssue(model);

                            // Only 201 Created counts as sent.
                            if (rps.StatusCod == System.Net.HttpStatusCode.Created)
                                item.SendType = (int)SendType.Send;
                            else
                                item.SendType = (int)SendType.ErrorSend;
                        }
                        else
                            item.SendType = (int)SendType.ErrorSend;
                    }
                    catch
                    {
                        item.SendType = (int)SendType.ErrorSend;
                    }
                    finally
                    {
                        // Runs on success and failure alike, saving the tokens gathered so far
                        // together with the new SendType.
                        item.Json = JsonConvert.SerializeObject(model);
                        Database.AddIssue.Update(item);
                    }

                    var val = list.IndexOf(item) + 1;
                    OnProgress("Отправка добавленных КП", val + " из " + list.Count, (int)NotificationType.SendIssue, list.Count, val);
                }
            }
        }
        #endregion

        #region Update Checkups
        // Sends checkups for roles other than Inspector and Implementer; when none is pending it
        // returns before any notification is broadcast.
        private void SendCheckups()
        {
            try
            {
                var addCheckups = Database.AddCheckup.GetList();
                var list = addCheckups.Where(e => e.SendType != (int)SendType.Send).ToList();

                if (list.Count > 0)
                {
                    SendStartNotification("Синхронизация", "Начата", "ACTION_NOTIFICATION");
                }
                else return;

                foreach (var item in list)
                {
                    if (list.IndexOf(item) == 0)
                        OnProgress("Отправка чекапов", "0 из " + list.Count, (int)NotificationType.SendIssue, list.Count, 0);

                    try
                    {
                        // The continue inside the try skips this item's progress step.
                        if (string.IsNullOrEmpty(item.Json)) continue;

                        // Barrier checkups are told apart by the barrier_attachments key in their
                        // stored JSON and go through the barrier endpoint.
                        if (item.Json.Contains("barrier_attachments"))
                            SendCheckupBarrier(item);
                        else
                            SendCheckup(item);

                        var val = list.IndexOf(item) + 1;
                        OnProgress("Отправка чекапов", val + " из " + list.Count, (int)NotificationType.SendIssue, list.Count, val);
                    }
                    catch
                    { }
                }

                // The summary counts items whose SendType is Send after this run, for example 3 of
                // 5, while the progress bar is set to full.
                var sendedCount = list.Where(e => e.SendType == (int)SendType.Send).ToList().Count;
                OnProgress("Отправлено чекапов", sendedCount + " из " + list.Count, (int)NotificationType.SendIssue, list.Count, list.Count);
            }
            catch { }
        }



        // Sends an ordinary checkup, which carries exactly one before photo and one after photo.
        private void SendCheckup(AddCheckup item)
        {
            var model = JsonConvert.DeserializeObject<AddCheckupModel>(item.Json);

            try
            {
                // Each photo's token step has its own try, so a failure on one still lets the
                // other be tried.
                var before = GetToken(model.PhotoBefore);
                model.PhotoBefore.Token = before;
            }
            catch { }

            try
            {
                var after = GetToken(model.PhotoAfter);
                model.PhotoAfter.Token = after;
            }
            catch { }

            try
            {
                // Both tokens must be non-empty and not rooted paths, meaning both files have been
                // uploaded.
                if (!Path.IsPathRooted(model.PhotoBefore.Token) && !Path.IsPathRooted(model.PhotoAfter.Token)
                    && !string.IsNullOrEmpty(model.PhotoBefore.Token) && !string.IsNullOrEmpty(model.PhotoAfter.Token))
                {
                    var rps = ApiClient.Chechup.AddChechup(model);
                    if (rps.StatusCod == System.Net.HttpStatusCode.OK)
                    {
                        // A 200 response must still carry status ok; an error of
                        // checkup_already_created is also treated as sent, so a checkup the server
                        // already holds leaves the queue.
                        if (rps.Status == "ok" || (rps.Status == "error" && rps.Error == "checkup_already_created"))
                            item.SendType = (int)SendType.Send;
                        else item.SendType = (int)SendType.ErrorSend;
                    }
                    else
                        item.SendType = (int)SendType.ErrorSend;
                }
                else
                    item.SendType = (int)SendType.ErrorSend;
            }
            catch
            {
                item.SendType = (int)SendType.ErrorSend;
                // The return in catch does not skip finally, so the record is saved either way.
                return;
            }
            finally
            {
                item.Json = JsonConvert.SerializeObject(model);
                Database.AddCheckup.Update(item);
            }
        }

        // Barrier variant: any number of attachments, every one of which needs a token, sent
        // through AddBarierChechup with the same status rules as SendCheckup.
        private void SendCheckupBarrier(AddCheckup item)
        {
            var model = JsonConvert.DeserializeObject<ChekupBarrierModel>(item.Json);

            foreach (var photo in model.Attachments)
            {
                var token = GetToken(photo);
                photo.Token = token;
            }

            try
            {
                if (IsValidePhotos(model.Attachments))
                {
                    var rps = ApiClient.Chechup.AddBarierChechup(model);

                    if (rps.StatusCod == System.Net.HttpStatusCode.OK)
                    {
                        if (rps.Status == "ok" || (rps.Status == "error" && rps.Error == "checkup_already_created"))
                            item.SendType = (int)SendType.Send;
                        else item.SendType = (int)SendType.ErrorSend;
                    }
                    else
                        item.SendType = (int)SendType.ErrorSend;
                }
                else
                    item.SendType = (int)SendType.ErrorSend;
            }
            catch
            {
                item.SendType = (int)SendType.ErrorSend;
                return;
            }
            finally
            {
                item.Json = JsonConvert.SerializeObject(model);
                Database.AddCheckup.Update(item);
            }
        }
        #endregion

        // True when every photo holds a server token, meaning non-empty and not a rooted file
        // path; an empty list returns true.
        private bool IsValidePhotos(List<UploadModel> photos)
        {
            foreach(var item in photos)
            {
                if(Path.IsPathRooted(item.Token) || string.IsNullOrEmpty(item.Token))
                    return false;
            }

            return true;
        }

        // Token holds either a server token or a rooted local path. If Token is empty and Path is
        // a file such as /x/a.jpg, that file is uploaded. If Token is /x/a.jpg, the upload uses
        // Token. A Token such as abc123 comes back unchanged. With both empty, UploadPhotoCheck
        // gets an empty path and returns an empty string.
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
            else
            {
                if (Path.IsPathRooted(model.Token))
                {
                    return UploadPhotoCheck(model.Token);
                }
                return model.Token;
            }
        }
        #region Upload

        // Deletes the local file only after a token came back, ignoring a failed delete; every
        // failure gives an empty string, which IsValidePhotos rejects.
        public string UploadPhotoCheck(string path)
        {
            try
            {
                var upload = UploadProto(path);
                if (!string.IsNullOrEmpty(upload))
                {
                    try
                    {
                        File.Delete(path);//Удалить моментальный снимок
                    }
                    catch { }

                    return upload;
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
        // Returns the server token for a 200 or 201 response, or an empty string when the file is
        // missing, the status is anything else or a call throws.
        public string UploadProto(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return string.Empty;
                }

                var imageBytes = GetBytesPhoto(path);
                var upload = ApiClient.Upload.UploadFile(imageBytes);
                if (upload.StatusCod == System.Net.HttpStatusCode.OK || upload.StatusCod == System.Net.HttpStatusCode.Created)
                {
                    return upload.Upload.Token;
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        // Loads the image scaled by BitmapHelper, with 750 and 500 as the size arguments, and
        // re-encodes it as JPEG at quality 100; returns null on any exception.
        private byte[] GetBytesPhoto(string path)
        {
            try
            {
                using var resizedImage = BitmapHelper.LoadAndResizeBitmap(path, 750, 500);
                byte[] bitmapData;
                using (var stream = new MemoryStream())
                {
                    resizedImage.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, stream);
                    bitmapData = stream.ToArray();
                    stream.Dispose();
                }

                return bitmapData;
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Send Notification
        // Broadcasts a plain notification to NotificationReceiver with the given action, always
        // under the SendIssue notification id.
        private void SendStartNotification(string title, string body, string action)
        {
            Intent intent1 = new Intent(this, typeof(NotificationReceiver));
            intent1.SetAction(action);
            intent1.PutExtra("title", title);
            intent1.PutExtra("body", body);
            intent1.PutExtra("notification_id", (int)NotificationType.SendIssue);
            this.SendBroadcast(intent1);

        }

        // Broadcasts a progress update to NotificationReceiver; every caller in this class passes
        // the SendIssue id, so all steps share one notification.
        private void OnProgress(string title, string body, int notificationId, int maxProgress, int progress)
        {
            Intent intent1 = new Intent(this, typeof(NotificationReceiver));
            intent1.SetAction("ACTION_PROGRESS_NOTIFICATION");
            intent1.PutExtra("title", title);
            intent1.PutExtra("body", body);
            intent1.PutExtra("notification_id", notificationId);
            intent1.PutExtra("max_progress", maxProgress);
            intent1.PutExtra("progress", progress);
            this.SendBroadcast(intent1);
        }
        #endregion
    }
}
