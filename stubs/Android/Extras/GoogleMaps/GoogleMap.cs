// Stand-in for Google Play services Maps (Android.Gms.Maps, Android.Gms.Maps.Model): a map that
// keeps its markers and camera. Camera moves raise CameraChange then CameraIdle on the main thread.
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using AndroidStub;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public sealed class GoogleMapOptions : Java.Lang.Object
    {
    }

    public class SupportMapFragment : global::Android.Support.V4.App.Fragment
    {
        GoogleMap map;

        /// <summary>
        /// The options are ignored here, whereas the real factory applies them to the new map.
        /// </summary>
        public static SupportMapFragment NewInstance(GoogleMapOptions options) => new SupportMapFragment();

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is a plain empty View, not a map the user can see or touch.
            return new global::Android.Views.View(Activity);
        }

        // The map is handed to the callback later on the main thread, as the real fragment does.
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            map = map ?? new GoogleMap(this);
            AndroidStub.Maps.HandedOut(map);
            Host.Post(() => callback.OnMapReady(map));
        }
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;
        public const int MapTypeTerrain = 3;

        internal readonly SupportMapFragment Fragment;
        internal readonly List<Marker> Markers = new List<Marker>();
        internal CameraPosition Camera = new CameraPosition(new LatLng(0, 0), 2);
        float minZoom = 2;

        internal GoogleMap(SupportMapFragment fragment)
        {
            Fragment = fragment;
        }

        public event EventHandler CameraIdle;

        public event EventHandler<CameraChangeEventArgs> CameraChange;

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public UiSettings UiSettings { get; } = new UiSettings();

        public bool MyLocationEnabled { get; set; }

        public int MapType { get; set; }

        // As on a device, the map may only be read on the main thread.
        public Projection Projection => Host.IsMainThread ? new Projection(Camera) : throw new InvalidOperationException("Not on the main thread");

        public void SetMinZoomPreference(float minZoomPreference)
        {
            minZoom = minZoomPreference;
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options);
            Markers.Add(marker);
            return marker;
        }

        public void Clear()
        {
            Markers.Clear();
        }

        public void MoveCamera(CameraUpdate update)
        {
            // Only the minimum zoom is enforced here, whereas Google Maps also caps the zoom at
            // its maximum level.
            Camera = new CameraPosition(update.Target ?? Camera.Target, Math.Max(minZoom, update.Zoom ?? Camera.Zoom));
            var position = Camera;
            Host.Post(() =>
            {
                CameraChange?.Invoke(this, new CameraChangeEventArgs(position));
                CameraIdle?.Invoke(this, EventArgs.Empty);
            });
        }

        public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
        {
            // The move is instant and the duration and callback are ignored, whereas Google Maps
            // animates over durationMs and then calls the callback's onFinish.
            MoveCamera(update);
        }

        internal void ClickInfoWindow(Marker marker)
        {
            InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));
        }

        public interface ICancelableCallback
        {
        }

        public class CameraChangeEventArgs : EventArgs
        {
            public CameraChangeEventArgs(CameraPosition position)
            {
                Position = position;
            }

            public CameraPosition Position { get; }
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }
        }
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        public bool CompassEnabled { get; set; }

        public bool MyLocationButtonEnabled { get; set; }

        public bool RotateGesturesEnabled { get; set; }
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal LatLng Target;
        internal float? Zoom;
    }

    public sealed class CameraUpdateFactory : Java.Lang.Object
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate { Target = latLng, Zoom = zoom };
    }

    // The visible region of a north-up 360x640 dp map view, in Web Mercator as Google Maps draws it:
    // the world is 256 * 2^zoom dp wide.
    public sealed class Projection : Java.Lang.Object
    {
        readonly CameraPosition camera;

        internal Projection(CameraPosition camera)
        {
            this.camera = camera;
        }

        public VisibleRegion VisibleRegion
        {
            get
            {
                double world = 256 * Math.Pow(2, camera.Zoom);
                double halfLon = 180 * 360 / world;
                double y = Math.Log(Math.Tan(Math.PI / 4 + camera.Target.Latitude * Math.PI / 360));
                double halfY = 320 * 2 * Math.PI / world;
                double top = Math.Atan(Math.Sinh(y + halfY)) * 180 / Math.PI;
                double bottom = Math.Atan(Math.Sinh(y - halfY)) * 180 / Math.PI;
                double left = camera.Target.Longitude - halfLon;
                double right = camera.Target.Longitude + halfLon;
                return new VisibleRegion(new LatLng(bottom, left), new LatLng(bottom, right), new LatLng(top, left), new LatLng(top, right));
            }
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        internal CameraPosition(LatLng target, float zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; }

        internal float Zoom { get; }
    }

    public sealed class VisibleRegion : Java.Lang.Object
    {
        internal VisibleRegion(LatLng nearLeft, LatLng nearRight, LatLng farLeft, LatLng farRight)
        {
            NearLeft = nearLeft;
            NearRight = nearRight;
            FarLeft = farLeft;
            FarRight = farRight;
        }

        public LatLng NearLeft { get; }

        public LatLng NearRight { get; }

        public LatLng FarLeft { get; }

        public LatLng FarRight { get; }
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
    }

    public sealed class BitmapDescriptorFactory : Java.Lang.Object
    {
        /// <summary>
        /// The bitmap is dropped, unlike the real factory, whose descriptor draws it as the marker
        /// icon.
        /// </summary>
        public static BitmapDescriptor FromBitmap(global::Android.Graphics.Bitmap image) => new BitmapDescriptor();
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position;
        internal string Title;
        internal string Snippet;

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor iconDescriptor)
        {
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        internal readonly MarkerOptions Options;

        internal Marker(MarkerOptions options)
        {
            Options = options;
        }

        public Java.Lang.Object Tag { get; set; }
    }
}
