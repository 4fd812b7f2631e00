// Stand-in hooks for a user's hand on the Google map (no original): the device's `map`, `marker N`
// and `camera LAT LON` commands act through these on the map showing in the top activity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace AndroidStub
{
    public static class Maps
    {
        static readonly List<GoogleMap> maps = new List<GoogleMap>();

        internal static void HandedOut(GoogleMap map)
        {
            maps.Remove(map);
            maps.Add(map);
        }

        // The last map handed out whose fragment's view is showing in the top activity.
        static GoogleMap Visible()
        {
            return Enumerable.Reverse(maps).FirstOrDefault(m => m.Fragment.Activity == Host.Top && m.Fragment.View != null && m.Fragment.View.IsShown)
                ?? throw new InvalidOperationException("no map on screen");
        }

        static string Format(LatLng p) => string.Format(CultureInfo.InvariantCulture, "{0}, {1}", p.Latitude, p.Longitude);

        // "camera LAT, LON zoom Z", then one line per marker: "INDEX: TITLE | SNIPPET | LAT, LON".
        public static string Describe()
        {
            return Host.Invoke(() =>
            {
                var map = Visible();
                var lines = new List<string> { "camera " + Format(map.Camera.Target) + " zoom " + map.Camera.Zoom.ToString(CultureInfo.InvariantCulture) };
                for (int i = 0; i < map.Markers.Count; i++)
                {
                    var o = map.Markers[i].Options;
                    lines.Add(i + ": " + o.Title + " | " + o.Snippet + " | " + (o.Position == null ? "" : Format(o.Position)));
                }
                return string.Join(Environment.NewLine, lines);
            });
        }

        public static void TapInfoWindow(int index)
        {
            Host.Invoke(() =>
            {
                var map = Visible();
                map.ClickInfoWindow(map.Markers[index]);
            });
        }

        // A drag of the map to the point, keeping the zoom.
        public static void MoveCamera(double lat, double lon)
        {
            Host.Invoke(() => Visible().MoveCamera(new CameraUpdate { Target = new LatLng(lat, lon) }));
        }
    }
}
