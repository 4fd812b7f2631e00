/*
 * Reports changes in connectivity. Start registers a NetworkStatusReceiver for connectivity
 * broadcasts on the application context. Each time the receiver fires, the helper reads the
 * current state and raises NetworkStatusChanged with true when the active network is connected.
 * Stop unregisters the receiver and detaches the handler, so Start and Stop go in pairs.
 */
using System;

using Android.App;
using Android.Content;
using Android.Net;
using MapCheck.Droid.BroadcastRecevers;

namespace MapCheck.Droid.Framework.Helpers
{
    public class NetworkStatusMonitorHelper
    {
        public event EventHandler<Boolean> NetworkStatusChanged;

        private NetworkStatusReceiver _broadcastReceiver;
        public static bool IsInternet
        {
            get
            {
                var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
                // No active network means offline; otherwise the answer is whether that network
                // reports itself as connected.
                var activeConnection = connectivityManager.ActiveNetworkInfo;
                if (activeConnection == null)
                {
                    return false;
                }
                var isOnline = activeConnection.IsConnected;
                return isOnline;
            }
        }
        public void Start()
        {

            // A second Start while the helper is running does nothing, which keeps the receiver
            // from being registered twice.
            if (_broadcastReceiver != null)
            {

                return;

            }

            _broadcastReceiver = new NetworkStatusReceiver();

            _broadcastReceiver.ConnectionStatusChanged += _broadcastReceiver_ConnectionStatusChanged;

            Application.Context.RegisterReceiver(_broadcastReceiver, new IntentFilter(ConnectivityManager.ConnectivityAction));

        }

        private void _broadcastReceiver_ConnectionStatusChanged(object sender, EventArgs e)
        {
            var result = IsInternet;
            NetworkStatusChanged?.Invoke(this, result);
        }

        public void Stop()
        {
            // Calling Stop before Start, or twice, returns early, because unregistering a receiver
            // that is not registered would throw.
            if (_broadcastReceiver == null)
            {
                return;
            }

            Application.Context.UnregisterReceiver(_broadcastReceiver);


            _broadcastReceiver.ConnectionStatusChanged -= _broadcastReceiver_ConnectionStatusChanged;

            _broadcastReceiver = null;

        }
    }
}
