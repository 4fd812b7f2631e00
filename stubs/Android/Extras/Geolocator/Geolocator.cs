// Stand-in for Xam.Plugin.Geolocator (Plugin.Geolocator): the fix is DEVICE_LOCATION
// ("lat,lon[,accuracy]", read at each call; the accuracy is not read here); unset means the GPS is
// switched off.
using System;
using System.Globalization;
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
        public static IGeolocator Current { get; } = new DeviceGeolocator();

        class DeviceGeolocator : IGeolocator
        {
            public event EventHandler<PositionEventArgs> PositionChanged;

            static string Setting => Environment.GetEnvironmentVariable("DEVICE_LOCATION");

            public bool IsGeolocationAvailable => true;

            public bool IsGeolocationEnabled => !string.IsNullOrEmpty(Setting);

            // With the GPS off no fix comes: null, which the callers report as "no location".
            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
            {
                if (!IsGeolocationEnabled)
                    return Task.FromResult<Position>(null);
                var parts = Setting.Split(',');
                var position = new Position
                {
                    Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
                };
                return Task.FromResult(position);
            }

            // The device stands still, so no position updates follow.
            public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
            {
                return Task.FromResult(true);
            }
        }
    }
}
