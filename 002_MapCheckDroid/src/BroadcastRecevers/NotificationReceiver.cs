/*
 * Shows a notification built from the extras of an incoming broadcast. The notification id,
 * progress, maximum, title and body are read from the intent first. ACTION_PROGRESS_NOTIFICATION
 * then builds a progress notification and ACTION_NOTIFICATION a plain one. Both are built and
 * posted through NotificationHelper under the id taken from the intent.
 */
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Java.Lang;
using Java.Util;
using MapCheck.Droid.Framework.Helpers;

namespace MapCheck.Droid.BroadcastRecevers
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { ACTION_NOTIFICATION, ACTION_PROGRESS_NOTIFICATION })]
    public class NotificationReceiver : BroadcastReceiver
    {
        public const int NOTIFICATION_FILE_ID = 10;
        public const int NOTIFICATION_PROJECT_ID = 11;
        public const int NOTIFICATION_ISSUE_ID = 12;
        public const int NOTIFICATION_CHECKUP = 13;

        public const string ACTION_NOTIFICATION = "ACTION_NOTIFICATION";
        public const string ACTION_PROGRESS_NOTIFICATION = "ACTION_PROGRESS_NOTIFICATION";
        public const string ACTION_UPLOADED = "ACTION_UPLOADED";

        public const string MAX_PROGRESS = "max_progress";
        public const string PROGRESS = "progress";
        public const string TITLE = "title";
        public const string BODY = "body";
        public const string NOTIFICATION_ID = "notification_id";

        // Holds the builder only between building and posting within a single OnReceive call.
        private NotificationCompat.Builder notification;

        public override void OnReceive(Context context, Intent intent)
        {
            NotificationHelper notificationHelper = new NotificationHelper(context);
            // Without the extra, id 1 is used; progress and maximum default to 0.
            var notificationId = intent.GetIntExtra(NOTIFICATION_ID, 1);
            var progress = intent.GetIntExtra(PROGRESS, 0);
            var maxProgress = intent.GetIntExtra(MAX_PROGRESS, 0);
            var title = intent.GetStringExtra(TITLE);
            var body = intent.GetStringExtra(BODY);

            // RequireNonNull throws when the intent has no action. ACTION_UPLOADED and any other
            // action match no case, so nothing is shown.
            switch ((string)Objects.RequireNonNull(intent.Action))
            {
                case ACTION_PROGRESS_NOTIFICATION:
                    notification = notificationHelper.GetNotification(title, body, maxProgress, progress);
                    notificationHelper.Notify(notificationId, notification);
                    break;

                case ACTION_NOTIFICATION:
                    notification = notificationHelper.GetNotification(title, body);
                    notificationHelper.Notify(notificationId, notification);
                    break;
            }
        }
    }
}
