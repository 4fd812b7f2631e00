// Stand-in for the Android build of Xamarin.Essentials' Geolocation.GetLocationAsync(GeolocationRequest):
// Harmony patches the real netstandard package so the call answers with the device's DEVICE_LOCATION
// fix ("lat,lon[,accuracy]"); unset means location services are off, which the package reports
// with FeatureNotEnabledException.
using System.Threading.Tasks;
using HarmonyLib;

namespace Xamarin.Essentials
{
    internal static class DeviceGeolocation
    {
        // Called from CrossGeolocator's static constructor. The package is shared by every device
        // of the process (each app has a load context of its own), so it is patched only once.
        internal static void Apply()
        {
            if (Harmony.HasAnyPatches("device.geolocation"))
                return;
            new Harmony("device.geolocation").Patch(
                AccessTools.Method(typeof(Geolocation), nameof(Geolocation.GetLocationAsync), new[] { typeof(GeolocationRequest) }),
                prefix: new HarmonyMethod(typeof(DeviceGeolocation), nameof(Prefix)));
        }

        static bool Prefix(ref Task<Location> __result)
        {
            var fix = Plugin.Geolocator.CrossGeolocator.Fix();
            __result = fix == null
                ? Task.FromException<Location>(new FeatureNotEnabledException("Location services are not enabled on device."))
                : Task.FromResult(new Location(fix[0], fix[1]) { Accuracy = fix.Length > 2 ? fix[2] : (double?)null });
            return false;
        }
    }
}
