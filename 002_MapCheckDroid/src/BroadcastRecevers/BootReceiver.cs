/*
 * Schedules two alarms for DataReceiver on boot-completed or the INIT_DATA action. The
 * UPDATE_DATA_ID alarm carries the data-update action and the current elapsed-realtime value. The
 * UPDATE_SEND_DATA_ID alarm carries the send action and the time ten minutes from now in Unix
 * milliseconds.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Java.Lang;
using MapCheck.Droid.Framework.Helpers;

namespace MapCheck.Droid.BroadcastRecevers
{
    [BroadcastReceiver]
    [IntentFilter(new[] { Intent.ActionBootCompleted, INIT_DATA})]
    public class BootReceiver : BroadcastReceiver
    {
        public const string INIT_DATA = "INIT_DATA";
        public const int UPDATE_DATA_ID = 100;
        public const int UPDATE_SEND_DATA_ID = 101;

        public override void OnReceive(Context context, Intent intent)
        {
            SetAlarmUpdateData(context);
            SerAlarmSendData(context);
        }

        private void SetAlarmUpdateData(Context context)
        {
            AlarmManagerHelper.SetAlarmNotification<DataReceiver>(context, UPDATE_DATA_ID, SystemClock.ElapsedRealtime(), DataReceiver.ActionUpdateData);
        }

        private void SerAlarmSendData(Context context)
        {
            var date = DateTime.Now.AddMinutes(10);
            long dateTicks = GetTicks(date);
            AlarmManagerHelper.SetAlarmNotification<DataReceiver>(context, UPDATE_SEND_DATA_ID, dateTicks, DataReceiver.ActionSendData);
        }

        // Converts a local DateTime to Unix epoch milliseconds by formatting it as text and
        // parsing it back. The parsed DateTimeOffset takes the device's local offset.
        private static long GetTicks(DateTime dateTime)
        {
            DateTimeOffset dateTimeOffset = DateTimeOffset.Parse(dateTime.ToString());
            long unixTimestampMilliseconds = dateTimeOffset.ToUnixTimeMilliseconds();
            return unixTimestampMilliseconds;
        }
    }
}
