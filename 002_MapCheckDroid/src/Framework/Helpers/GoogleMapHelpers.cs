using Android.Gms.Maps;
using Android.Support.V7.App;

namespace MapCheck.Droid.Framework.Helpers
{
    public static class GoogleMapHelpers
    {
        /// <summary>
        /// Adds a map fragment to the container and hands its map to the activity's OnMapReady.
        /// The transaction runs after the current call, so the container may belong to a view that
        /// is still being inflated.
        /// </summary>
        public static void AddMapFragmentToLayout(AppCompatActivity activity, int containerId, string tag, GoogleMapOptions options = null)
        {
            var mapFragment = SupportMapFragment.NewInstance(options);
            activity.SupportFragmentManager.BeginTransaction()
                .Add(containerId, mapFragment, tag)
                .CommitAllowingStateLoss();
            mapFragment.GetMapAsync((IOnMapReadyCallback)activity);
        }
    }
}
