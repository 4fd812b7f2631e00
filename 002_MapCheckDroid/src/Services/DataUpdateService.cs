/*
 * Downloads the user's projects and issues from the server as a background job and replaces the
 * local copies. EnqueueWork schedules the next run with an alarm, normally at 02:00 the next day,
 * then queues the current run. A run loads the stored user and stops when there is no user or no
 * connection. Otherwise it fetches projects, then issues, stamps SettingDateUpdated and raises
 * SyncChanged. Status and progress are broadcast to NotificationReceiver.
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
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace MapCheck.Droid.Services
{
    [Service(Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
    [IntentFilter(new string[]
    {
    "example.checkup.DataUpdateService"
    })]
    public class DataUpdateService : Android.Support.V4.App.JobIntentService
    {
        private ApiClient ApiClient;
        private static Database database;
        // Job id 3, distinct from the 2 used by DataSendService.
        private static int JOB_ID = 3;
        private static bool IsInternet { get { return CrossConnectivity.Current.IsConnected; } }

        public static event EventHandler SyncChanged = delegate { };
        // Opened on first access on the same mep_check.db3 file as DataSendService, but held in a
        // separate static field.
        public static Database Database
        {
            get
            {
                if (database != null) return database;

                var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                var path = Path.Combine(folder, "mep_check.db3");
                database = new Database(path);
                return database;
            }
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // SettingLoadUpdated holds "True" from creation until OnDestroy resets it to "False".
            Database.Setting.InsertOrReplace("SettingLoadUpdated", true.ToString());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Database.Setting.InsertOrReplace("SettingLoadUpdated", false.ToString());
        }

        public static void EnqueueWork(Context context, Intent intent)
        {
            // Time of the last finished download, written by OnHandleWork in the same dd.MM.yyyy
            // HH:mm:ss format parsed here.
            var lastDateTime = Database.Setting.Get("SettingDateUpdated");
            DateTime? date = null;
            if (lastDateTime != null)
                date = DateTime.ParseExact(lastDateTime.Value, "dd.MM.yyyy HH:mm:ss", null);

            DateTime time;
            var timeSend = DateTime.Now.AddDays(1);
            // Example at 15:30 on day D: a last update also on day D gives 02:00 on D+1. No
            // record, or an earlier day, gives 02:00 on D+1 when online, or 15:40 on D when
            // offline.
            if (date == null)
                time = IsInternet ? new DateTime(timeSend.Year, timeSend.Month, timeSend.Day, 2, 0, 0) : DateTime.Now.AddMinutes(10);
            else
            {
                // Compares the calendar date, year included.
                if (date.Value.Date == DateTime.Now.Date)
                    time = new DateTime(timeSend.Year, timeSend.Month, timeSend.Day, 2, 0, 0);
                else
                    time = IsInternet ? new DateTime(timeSend.Year, timeSend.Month, timeSend.Day, 2, 0, 0) : DateTime.Now.AddMinutes(10);
            }

            var ticks = GetTicks(time);


            // Uses the StartConnect request id with the UpdateDataServices tag, the same pair
            // DataSendService sets after a manual upload.
            AlarmManagerHelper.SetAlarmNotification<DataReceiver>(context, (int)RequestAlarmType.StartConnect, ticks, "UpdateDataServices");
            Java.Lang.Class cls = Java.Lang.Class.FromType(typeof(DataUpdateService));
            EnqueueWork(context, cls, JOB_ID, intent);
        }

        // Converts a local DateTime to Unix milliseconds in the same way as
        // DataSendService.GetTicks.
        private static long GetTicks(DateTime dateTime)
        {
            var offset = DateTimeOffset.Parse(dateTime.ToString());
            long unixTime = offset.ToUnixTimeMilliseconds();
            return unixTime;
        }

        protected override void OnHandleWork(Intent intent)
        {

            var user = Database.User.Get();

            if (user == null) return;

            ApiClient = new ApiClient();
            ApiClient.SetUser(user.Login, user.Password);

            if (!IsInternet)
                return;

            SetData(user.Id);
            // Written once both downloads return, even if some pages or items failed; EnqueueWork
            // reads it back to choose the next run time.
            Database.Setting.InsertOrReplace("SettingDateUpdated", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));

            SyncChanged.Invoke(this, EventArgs.Empty);
        }

        // Projects are fetched before issues, and both steps report under the SendIssue
        // notification.
        private void SetData(int userId)
        {
            SendStartNotification("Получение КП", "Начато", "ACTION_NOTIFICATION");
            SetProjects(userId);
            SetIssues(userId);
        }


        // Pages through issues 500 at a time until the fetched count reaches the total the server
        // reports; for example, a total of 1200 needs pages 1, 2 and 3, giving 500, 1000 and 1200
        // results.
        private void SetIssues(int userId)
        {
            var page = 1;
            var perPage = 500;
            var result = new List<IssueModel>();
            int metaCount = 0;
            var issues = 0;
            var failedRequests = 0;
            SendStartNotification("Получение КП", "Обработка данных...", "ACTION_NOTIFICATION");
            do
            {
                try
                {
                    var issuesRequest = ApiClient.Issue.GetListIssues(perPage, page);
                    if (issuesRequest.StatusCod == System.Net.HttpStatusCode.OK)
                    {
                        issues = issuesRequest.Paginator.IssuesCount;
                        result.AddRange(issuesRequest.Issues);
                        page++;
                        failedRequests = 0;
                        // An empty page, as for a user with no issues, ends the paging.
                        if (issuesRequest.Issues.Count == 0)
                            break;
                    }
                    else
                        failedRequests++;
                }
                catch
                {
                    failedRequests++;
                }

                // Gives up after ten failed responses or exceptions in a row; a success resets the
                // counter.
                if (failedRequests == 10)
                {
                    SendStartNotification("Получение КП", "Проблемы с сервером, принудительно совершите синхронизацию позже", "ACTION_NOTIFICATION");
                    break;
                }

                // -1 while nothing was fetched keeps the loop going after failures, until results
                // or ten failures.
                metaCount = result.Count == 0 ? -1 : result.Count;
            } while (issues > metaCount);

            // Every stored issue is hidden first and SaveIssueByDb marks each downloaded one
            // Visible, so issues missing from this download stay hidden.
            Database.Issue.SetAllVisibleType(VisibleType.Invisible);
            SaveIssueByDb(result, userId);
        }

        // Stores each issue with its full JSON, lower-cased subject, status id and parsed last
        // checkup date; an item that throws, for example on a null subject or an unparseable date,
        // is skipped silently.
        private void SaveIssueByDb(List<IssueModel> result, int userId)
        {
            try
            {
                foreach (var item in result)
                {
                    if (result.IndexOf(item) == 0)
                        OnProgress("Сохранено КП", "0 из " + result.Count, (int)NotificationType.SendIssue, result.Count, 0);
                    try
                    {
                        DateTime? lastDate = null;

                        if (!string.IsNullOrEmpty(item.LastCheckupTime))
                            lastDate = DateTime.ParseExact(item.LastCheckupTime, "dd.MM.yyyy HH:mm:ss", null);

                        var json = JsonConvert.SerializeObject(item);
                        Database.Issue.InsertOrReplace(new Issue()
                        {
                            Id = item.Id,
                            UserId = userId,
                            SubjectLower = item.Subject.ToLower(),
                            Json = json,
                            AddedId = 0,
                            StatusId = item.Status.Id.Value,
                            LastCheckupDate = lastDate,
                            VisibleType = (int)VisibleType.Visible
                        });

                    }
                    catch
                    {
                    }

                    var val = result.IndexOf(item) + 1;
                    // Progress goes out on every tenth item, such as 10, 20 and 30, after a 100 ms
                    // pause; the call after the loop reports the full count.
                    if (val % 10 == 0)
                    {
                        Thread.Sleep(100);
                        OnProgress("Сохранено КП", val + " из " + result.Count, (int)NotificationType.SendIssue, result.Count, val);
                    }
                }

                OnProgress("Сохранено КП", result.Count + " из " + result.Count, (int)NotificationType.SendIssue, result.Count, result.Count);
            }
            catch (Exception)
            {

            }
        }

        // Stores each downloaded project and broadcasts one progress step per project.
        private void SetProjects(int userId)
        {
            SendStartNotification("Получение проектов", "Начато", "ACTION_NOTIFICATION");
            var projects = GetAllProjects();
            // The stored projects are replaced only by a download that brought projects, so a
            // failed one keeps them.
            if (projects.Count > 0)
                Database.Project.RemoveAll();

            foreach (var item in projects)
            {
                if (projects.IndexOf(item) == 0)
                    OnProgress("Получение проектов", "0 из " + projects.Count, (int)NotificationType.SendIssue, projects.Count, 0);

                Database.Project.InsertOrReplace(new Project()
                {
                    Id = item.Id,
                    UserId = userId,
                    Name = item.Name,
                    Json = JsonConvert.SerializeObject(item)
                });

                var val = projects.IndexOf(item) + 1;
                OnProgress("Получение проектов", val + " из " + projects.Count, (int)NotificationType.SendIssue, projects.Count, val);
            }
        }

        // Collects every project page, then removes the project with Id 2 and each project whose
        // direct parent has Id 2; deeper descendants stay in the list.
        private List<ProjectModel> GetAllProjects()
        {
            var list = new List<ProjectModel>();
            int metaCount = 0;
            do
            {
                // Offset-based paging, 25 per request.
                var response = ApiClient.Project.GetProgects(list.Count, 25);
                if (response.StatusCod == System.Net.HttpStatusCode.OK)
                {
                    // metaCount is the total the server reports; the loop repeats until the list
                    // holds that many.
                    metaCount = response.Count;
                    list.AddRange(response.Progects);
                }
                // A failed page gives no projects, so the stored ones stay; an empty page ends the
                // paging whatever total the server reports.
                if (response.StatusCod != System.Net.HttpStatusCode.OK)
                    return new List<ProjectModel>();
                if (response.Progects.Count == 0)
                    break;
            }
            while (metaCount > list.Count);

            var listFor = list.Where(e => e.Parent?.Id == 2).ToList();
            listFor.Add(list.FirstOrDefault(e => e.Id == 2));
            foreach (var item in listFor)
                list.Remove(item);

            return list;
        }

        #region Send Notification

        private void SendStartNotification(string title, string body, string action)
        {
            Intent intent1 = new Intent(this, typeof(NotificationReceiver));
            intent1.SetAction(action);
            intent1.PutExtra("title", title);
            intent1.PutExtra("body", body);
            intent1.PutExtra("notification_id", (int)NotificationType.SendIssue);
            this.SendBroadcast(intent1);

        }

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
