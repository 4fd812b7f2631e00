/*
 * Builds and posts notifications on one channel. The constructor makes sure that channel exists.
 * The GetNotification overloads return builders that callers can change further. Notify and
 * CancelNotification post or remove a notification by id through a notification manager that is
 * fetched once and then cached.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using MapCheck.Droid.BroadcastRecevers;
using NotificationCompat = Android.Support.V4.App.NotificationCompat;


namespace MapCheck.Droid.Framework.Helpers
{
    public class NotificationHelper : ContextWrapper
    {
        /// <summary>
        /// This is the channel id used by every builder here and by the channel the constructor
        /// creates.
        /// </summary>
        public static string WAVE_CHANNEL = "default";
        private NotificationManager manager;

        public NotificationHelper(Context context) : base(context)
        {
            // Channels exist from API level 26 (Android 8.0) up. Creating an existing channel again
            // leaves its settings as they were, so each new helper can make this call.
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                var channel = new NotificationChannel(WAVE_CHANNEL, "default_channel",NotificationImportance.Default);
                channel.LightColor = ContextCompat.GetColor(context, Resource.Color.colorWhite);
                channel.LockscreenVisibility = NotificationVisibility.Private;

                GetNotificationManager().CreateNotificationChannel(channel);
            }
        }

        /// <summary>
        /// Builds an ongoing progress notification. Worked example: maxProgress 10 with progress 4
        /// shows a 4/10 bar that the user cannot swipe away. Progress 10 hides the bar and makes
        /// the notification dismissible, and so does calling with 0 and 0.
        /// </summary>
        public NotificationCompat.Builder GetNotification(string title, string body, int maxProgress, int progress)
        {
            var builder = new NotificationCompat.Builder(this, WAVE_CHANNEL);
            builder.SetSmallIcon(GetSmallIcon());
            builder.SetColor(ContextCompat.GetColor(ApplicationContext, Resource.Color.colorPrimary));
            builder.SetContentTitle(title)
                .SetContentText(body)
                .SetCategory(Notification.CategoryService)
                .SetPriority((int)NotificationPriority.Min)
                .SetVisibility((int)NotificationVisibility.Public)
                .SetProgress(maxProgress, progress, false)
                .SetOngoing(true);
            if (progress == maxProgress)
            {
                builder.SetOngoing(false);
                builder.SetProgress(0, 0, false);
            }
            return builder;
        }

        public NotificationCompat.Builder GetNotification(string title, string body)
        {
            // Unlike the progress overload, this builder is made from the application context and
            // sets no progress bar and no ongoing flag.
            var builder = new NotificationCompat.Builder(ApplicationContext, WAVE_CHANNEL);
            builder.SetSmallIcon(GetSmallIcon());
            builder.SetColor(ContextCompat.GetColor(ApplicationContext, Resource.Color.colorPrimary));
            builder.SetContentTitle(title)
                .SetContentText(body)
                .SetCategory(Notification.CategoryService)
                .SetPriority((int)NotificationPriority.Min);


            return builder;
        }

        private int GetSmallIcon()
        {
            return Resource.Drawable.ic_notification;
        }

        /// <summary>
        /// The builder becomes a notification at this point, so changes made to it later need
        /// another Notify with the same id before they show.
        /// </summary>
        public void Notify(int id, NotificationCompat.Builder notification)
        {
            GetNotificationManager().Notify(id, notification.Build());
        }

        private NotificationManager GetNotificationManager()
        {
            // The manager is fetched on first use, including the use from the constructor, and
            // reused after that.
            if (manager == null)
            {
                manager = (NotificationManager)GetSystemService(Context.NotificationService);
            }
            return manager;
        }

        public void CancelNotification(int notificationId)
        {
            GetNotificationManager().Cancel(notificationId);
        }
    }
}
