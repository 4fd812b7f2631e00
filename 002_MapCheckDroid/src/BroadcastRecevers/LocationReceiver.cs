/*
 * Raises GpsEnabledChanged for every broadcast it receives without reading the intent; handlers
 * get only the sender and empty arguments.
 */
using System;
using Android.Content;

namespace MapCheck.Droid.BroadcastRecevers
{
    [BroadcastReceiver(Enabled = true, Exported = true)]
    public class LocationReceiver : BroadcastReceiver
    {
        public event EventHandler GpsEnabledChanged = delegate { };

        public override void OnReceive(Context context, Intent intent)
        {
            GpsEnabledChanged(this, EventArgs.Empty);
        }
    }
}
