/*
 * Schedules an exact wake-up alarm that, at the wall-clock time tiks in milliseconds, broadcasts
 * an intent with the given action to the receiver type T.
 */
using Android.App;
using Android.Content;

namespace MapCheck.Droid.Framework.Helpers
{
    public class AlarmManagerHelper
    {
        public static void SetAlarmNotification<T>(Context context, int alarmId,long tiks, string action)
        {
            Intent intent = new Intent(context, typeof(T));
            intent.SetAction(action);

            // alarmId is the request code, so a later call with the same id, receiver and action
            // updates this PendingIntent and replaces the earlier alarm.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, alarmId, intent, PendingIntentFlags.UpdateCurrent);
            AlarmManager alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);

            alarmManager.SetExact(AlarmType.RtcWakeup, tiks, pendingIntent);
        }
    }
}
