/*
 * Turns the two alarm actions into queued background work. ActionUpdateData enqueues
 * DataUpdateService and ActionSendData enqueues DataSendService, each through an explicit intent
 * for that service class. Any other action does nothing.
 */
using Android.App;
using Android.Content;
using MapCheck.Droid.Services;

namespace MapCheck.Droid.BroadcastRecevers
{
    [BroadcastReceiver]
    [IntentFilter(new[] { ActionUpdateData, ActionSendData })]
    public class DataReceiver : BroadcastReceiver
    {
        public const string ActionUpdateData = "UpdateDataServices";
        public const string ActionSendData = "SendServices";

        public override void OnReceive(Context context, Intent intent)
        {
            switch (intent.Action)
            {
                case ActionUpdateData:
                    DataUpdateService.EnqueueWork(context, new Intent(context, typeof(DataUpdateService)));
                    break;
                case ActionSendData:
                    DataSendService.EnqueueWork(context, new Intent(context, typeof(DataSendService)));
                    break;
                default:
                    break;
            }
        }
    }
}
