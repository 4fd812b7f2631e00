// Stand-in for Xam.Plugin.Geolocator (Plugin.Geolocator): the fix is DEVICE_LOCATION
// ("lat,lon[,accuracy]", read at each call; the accuracy is not read here); unset means the GPS is
// switched off.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        event EventHandler<PositionEventArgs> PositionChanged;

        bool IsGeolocationAvailable { get; }

        bool IsGeolocationEnabled { get; }

        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);

        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);
    }

    public class Position
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
    }

    public class ListenerSettings
    {
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        // The first use also answers Xamarin.Essentials' Geolocation from the same setting.
        static CrossGeolocator()
        {
            Xamarin.Essentials.DeviceGeolocation.Apply();
        }

        public static IGeolocator Current { get; } = new DeviceGeolocator();

        // DEVICE_LOCATION as numbers (lat, lon[, accuracy]), or null when the GPS is off.
        internal static double[] Fix()
        {
            var setting = Environment.GetEnvironmentVariable("DEVICE_LOCATION");
            return string.IsNullOrEmpty(setting) ? null : setting.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
        }

        class DeviceGeolocator : IGeolocator
        {
            public event EventHandler<PositionEventArgs> PositionChanged;

            public bool IsGeolocationAvailable => true;

            public bool IsGeolocationEnabled => Fix() != null;

            // With the GPS off no fix comes: null, which the callers report as "no location".
            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            {
                var fix = Fix();
                return Task.FromResult(fix == null ? null : new Position { Latitude = fix[0], Longitude = fix[1] });
            }

            // The device stands still, so no position updates follow.
            public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
            {
                return Task.FromResult(true);
            }
        }
    }
}
