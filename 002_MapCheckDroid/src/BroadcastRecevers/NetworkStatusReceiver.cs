/*
 * Raises ConnectionStatusChanged with empty arguments for each broadcast, and skips it when nobody
 * has subscribed, since the event has no default handler.
 */
using System;
using Android.Content;

namespace MapCheck.Droid.BroadcastRecevers
{
    [BroadcastReceiver]
    public class NetworkStatusReceiver : BroadcastReceiver
    {
        public event EventHandler ConnectionStatusChanged;

        public override void OnReceive(Context context, Intent intent)
        {
            if (ConnectionStatusChanged != null)
            {
                ConnectionStatusChanged(this, EventArgs.Empty);
            }
        }
    }
}
