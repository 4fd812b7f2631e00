/*
 * Shows issues as pins on a Google map and opens the matching screen when a pin's info window is
 * tapped. Assigning Map sets up map controls and handlers and centres the camera on the device.
 * Each resume clears the map and MarkerItems. Each resume or camera move restarts a 1.5-second
 * debounce timer. When it fires, issues come from the local database once
 * SplashScreen.SettingDateUpdate is set, and otherwise from a server query around the visible
 * area. MarkerItems lists issues already pinned so later passes add only new ones, and markers are
 * added on the UI thread with the issue id as tag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Droid.Activitys;
using MapCheck.Droid.Framework.Helpers;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Math = System.Math;

namespace MapCheck.Droid.Fragments
{
    public class MapFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Null until the map is assigned through Map, which OnResume checks before clearing.
        /// </summary>
        private GoogleMap map;
        /// <summary>
        /// The pin icon, built once from the pin drawable on the first timer tick and reused for
        /// every marker.
        /// </summary>
        private Bitmap bitmap;
        /// <summary>
        /// Chooses the screen an info-window tap opens; it is written from timer and pool threads
        /// and read on the UI thread.
        /// </summary>
        private int RoleId;

        /// <summary>
        /// Ids already pinned, used to skip duplicates. OnResume empties it together with the map
        /// so the two stay in step.
        /// </summary>
        public List<IssuePosition> MarkerItems = new List<IssuePosition>();
        /// <summary>
        /// Replaced by a new instance on every SetMarckers call, so only the newest timer can be
        /// stopped through this field.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer();
        
        private View view;

        public GoogleMap Map
        {
            get => map;
            // Each assignment runs InitializeUiSettingsOnMap, which attaches the camera and
            // info-window handlers again.
            set
            {
                map = value;
                InitializeUiSettingsOnMap();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.Map, container, false);

            // The hosting activity must be a MainActivity, or the cast throws.
            GoogleMapHelpers.AddMapFragmentToLayout((MainActivity)Activity, Resource.Id.map, "map_frag", null);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // The map and MarkerItems are cleared together so the next pass pins every issue
            // again. Clearing only one would leave stray pins or skip issues.
            if (Map != null)
                Map.Clear();

            if (MarkerItems.Count > 0)
                MarkerItems.Clear();

            // A null argument means no visible area: the database path still runs, but the server
            // path returns without a query.
            SetMarckers(null);
        }

        void InitializeUiSettingsOnMap()
        {
            // Any failure during setup is swallowed, for example the SecurityException that
            // MyLocationEnabled throws without location permission.
            try
            {

                Map.UiSettings.MyLocationButtonEnabled = true;
                Map.MyLocationEnabled = true;
                Map.UiSettings.CompassEnabled = true;
                Map.UiSettings.RotateGesturesEnabled = false;
                Map.MapType = GoogleMap.MapTypeTerrain;

                Map.CameraChange += Map_CameraChange;
                Map.InfoWindowClick += Map_InfoWindowClick;

                SetMyPositionOnMap();
            }
            catch { }
        }

        private void Map_InfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            try
            {
                // The tag holds the issue id set in AddMarkerToMap. A tag of another type makes
                // the cast throw, and the empty catch absorbs it.
                var issueId = (int)e.Marker.Tag;

                if (issueId <= 0)
                    return;

                var item = MarkerItems.FirstOrDefault(l => l.Id == issueId);

                if (item == null)
                    return;

                Android.Content.Intent intent;

                // RoleId comes from the signed-in user once the data is stored locally, and from a
                // successful server response before that; until then it stays 0 and every tap
                // opens CheckupActivity.
                if (RoleId == (int)RoleType.Inspector)
                    intent = new Android.Content.Intent(Activity, typeof(EditInspectorIssueActivity));
                else
                {
                    intent = new Android.Content.Intent(Activity, typeof(CheckupActivity));
                    intent.PutExtra("IntentIssueSubject", item.Subject);
                    // The comment comes from the custom field whose id is Comment; if that field
                    // is missing, the extra is null rather than an exception.
                    intent.PutExtra("IntentIssueComment", (string)item.CustomFields.FirstOrDefault(v => v.Id == (int)Core.Framework.Enums.CustomFields.Comment)?.Value);
                }

                intent.PutExtra("IntentItemId", issueId);
                Activity.StartActivity(intent);
            }
            catch
            {
            }
        }

        private void Map_CameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {
            SetMarckers(e);
        }

        private void SetMarckers(GoogleMap.CameraChangeEventArgs e)
        {
            timer.Stop();
            // The map may only be read on the UI thread, so the visible area is taken here.
            VisibleRegion visibleRegion = e == null ? null : Map.Projection.VisibleRegion;
            // Debounce example: three camera moves 500 ms apart stop the first two timers before
            // they reach 1500 ms. Only the last timer fires, 1500 ms after the final move.
            timer = new System.Timers.Timer(1500);
            // Elapsed runs on a thread-pool thread, so every map change below is posted through
            // RunOnUiThread.
            timer.Elapsed += (l, p) =>
            {
                if (bitmap == null)
                {
                    var customPin = ContextCompat.GetDrawable(Activity, Resource.Drawable.pin);
                    bitmap = DrawableToBitmap(customPin);
                }

                // A set SettingDateUpdate selects the local database as the source; otherwise the
                // server is asked for the area around the camera.
                if (SplashScreen.SettingDateUpdate != null)
                {
                    RoleId = SplashScreen.User.RoleId;
                    Task.Run(async () =>
                    {
                        var position = MainActivity.UserPosition == null ? new Core.Framework.Helpers.Models.LatLonModel() : new Core.Framework.Helpers.Models.LatLonModel() { Latitude = MainActivity.UserPosition.Latitude, Longitude = MainActivity.UserPosition.Longitude };
                        var filterProject = MainActivity.FilterProject == null ? string.Empty : MainActivity.FilterProject.Name;
                        // The query reuses the list filters held by MainActivity: status, sort
                        // order, project name, offline flag, assignee, role, export flag and
                        // position.
                        var dbIssues = await SplashScreen.Database.Issue.GetListAllAsync(SplashScreen.User.Id, ((MainActivity)Activity).CurrentSatusId, string.Empty,
                                        MainActivity.SortIssue, filterProject, ((MainActivity)Activity).IsOfflineIssue, MainActivity.FilterAssignTo, SplashScreen.User.RoleId,
                                        MainActivity.FilterExport, position);

                        foreach (var item in dbIssues)
                        {
                            // Issues already in MarkerItems are skipped, so a repeated pass only
                            // adds new pins.
                            var existingItem = MarkerItems.FirstOrDefault(wv => wv.Id == item.Id);
                            if (existingItem == null)
                            {
                                try
                                {
                                    // Coordinates are read from the Lat and Lon custom fields as
                                    // invariant-culture text. If either is missing or malformed,
                                    // the empty catch skips that issue alone.
                                    var issue = JsonConvert.DeserializeObject<IssueModel>(item.Json);

                                    var itemLatStr = (string)issue.CustomFields.FirstOrDefault(ww => ww.Id == (int)Core.Framework.Enums.CustomFields.Lat).Value;
                                    var itemLonStr = (string)issue.CustomFields.FirstOrDefault(wy => wy.Id == (int)Core.Framework.Enums.CustomFields.Lon).Value;

                                    var itemLat = Convert.ToDouble(itemLatStr, CultureInfo.InvariantCulture);
                                    var itemLon = Convert.ToDouble(itemLonStr, CultureInfo.InvariantCulture);
                                    // The subject is split on commas: the first two parts form the
                                    // title and the rest, joined by spaces, form the snippet. For
                                    // example, A,B,C,D gives title A,B and snippet "C D " with a
                                    // trailing space.
                                    var subject = issue.Subject.Split(",");

                                    string formatTitle = "";
                                    string formatSnippet = "";
                                    if (subject.Length == 1)
                                        formatTitle = subject[0];
                                    else if (subject.Length == 2)
                                        formatTitle = subject[0] + "," + subject[1];
                                    else
                                    {
                                        formatTitle = subject[0] + "," + subject[1];
                                        for (int i = 2; i < subject.Length; i++)
                                        {
                                            formatSnippet += subject[i] + " ";
                                        }
                                    }

                                    // The entry is recorded before the marker is posted to the UI
                                    // thread, so a pass running meanwhile already skips it.
                                    MarkerItems.Add(new IssuePosition
                                    {
                                        Id = issue.Id,
                                        Subject = issue.Subject,
                                        CustomFields = issue.CustomFields,
                                        Latitude = itemLatStr,
                                        Longitude = itemLonStr
                                    });

                                    Activity.RunOnUiThread(() => { AddMarkerToMap(new LatLng(itemLat, itemLon), formatTitle, bitmap, item.Id, formatSnippet); });
                                }
                                catch { }
                            }
                        }
                    });
                }
                else
                {
                    // Without camera data there is no area to query, so a resume in this mode
                    // shows nothing until the camera moves.
                    if (e == null)
                        return;

                    var lat = e.Position.Target.Latitude;
                    var lon = e.Position.Target.Longitude;

                    // The visible extent is worked out from averaged edges. For example, a top at
                    // 55.2 and a bottom at 54.8 give deltaLat = 0.4.
                    var farTop = (visibleRegion.FarLeft.Latitude + visibleRegion.FarRight.Latitude) / 2;
                    var farBotton = (visibleRegion.NearLeft.Latitude + visibleRegion.NearRight.Latitude) / 2;

                    var farLeft = (visibleRegion.FarLeft.Longitude + visibleRegion.NearLeft.Longitude) / 2;
                    var farRight = (visibleRegion.FarRight.Longitude + visibleRegion.NearRight.Longitude) / 2;

                    var deltaLat = Math.Abs(farTop - farBotton);
                    var deltaLon = Math.Abs(farLeft - farRight);

                    Task.Run(async () =>
                    {
                        try
                        {
                            // The assignee filter is appended as an extra query-string parameter
                            // only when one is set.
                            var issues = await SplashScreen.ApiClient.Issue.GetListIssueByGeoPositionAsync(lat, lon, deltaLat, deltaLon, string.IsNullOrEmpty(MainActivity.FilterAssignTo) ? string.Empty : "&assigned_to_id=" + MainActivity.FilterAssignTo);
                            if (issues.StatusCod == System.Net.HttpStatusCode.OK)
                            {
                                // The first role in the response becomes RoleId; an empty role
                                // list gives 0.
                                RoleId = issues.UserRoles.FirstOrDefault();

                                foreach (var item in issues.Items)
                                {
                                    var existingItem = MarkerItems.FirstOrDefault(wz => wz.Id == item.Id);
                                    if (existingItem == null)
                                    {

                                        // Recorded before its coordinates are parsed. A bad value
                                        // therefore leaves the issue listed but unpinned, and the
                                        // outer catch ends the rest of the loop.
                                        MarkerItems.Add(item);

                                        var itemLat = Convert.ToDouble(item.Latitude, CultureInfo.InvariantCulture);
                                        var itemLon = Convert.ToDouble(item.Longitude, CultureInfo.InvariantCulture);

                                        var subject = item.Subject.Split(",");

                                        string formatTitle = "";
                                        string formatSnippet = "";
                                        if (subject.Length == 1)
                                            formatTitle = subject[0];
                                        else if (subject.Length == 2)
                                            formatTitle = subject[0] + "," + subject[1];
                                        else
                                        {
                                            formatTitle = subject[0] + "," + subject[1];
                                            for (int i = 2; i < subject.Length; i++)
                                            {
                                                formatSnippet += subject[i] + " ";
                                            }
                                        }

                                        Activity.RunOnUiThread(() => { AddMarkerToMap(new LatLng(itemLat, itemLon), formatTitle, bitmap, item.Id, formatSnippet); });
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    });
                }

                // This timer is left stopped so it fires once per debounce, not every 1500 ms; a
                // newer one started meanwhile keeps running.
                ((System.Timers.Timer)l).Stop();
            };

            timer.Start();
        }

        /// <summary>
        /// As an async void method, its exceptions cannot reach the caller, so all of them are
        /// caught here. The camera moves to zoom 13 only when geolocation is available and enabled
        /// and a position is returned within one second; otherwise it is left alone.
        /// </summary>
        public async void SetMyPositionOnMap()
        {
            try
            {
                Plugin.Geolocator.Abstractions.Position result = null;

                if (CrossGeolocator.Current.IsGeolocationAvailable && CrossGeolocator.Current.IsGeolocationEnabled)
                {
                    result = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(1));
                }

                if (result == null)
                    return;

                LatLng target = new LatLng(result.Latitude, result.Longitude);
                var mCameraUpdate = CameraUpdateFactory.NewLatLngZoom(target, 13);
                // Moving the camera also raises CameraChange, which starts a marker load for the
                // new area.
                Map.MoveCamera(mCameraUpdate);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called only through RunOnUiThread from the timer work. The marker tag carries the issue
        /// id that Map_InfoWindowClick reads back, and failures such as a null Map are swallowed.
        /// </summary>
        private void AddMarkerToMap(LatLng latLng, string title, Bitmap bitmap, int issueId, string snippet = null)
        {
            try
            {
                MarkerOptions markerOpt1 = new MarkerOptions()
                .SetPosition(latLng)
                .SetTitle(title)
                .SetSnippet(snippet)
                .SetIcon(BitmapDescriptorFactory.FromBitmap(bitmap));

                Marker marker = Map.AddMarker(markerOpt1);
                marker.Tag = issueId;
            }
            catch { }
        }

        /// <summary>
        /// Returns the drawable's own bitmap when it already has one. Otherwise it draws the
        /// drawable onto a new ARGB_8888 bitmap of its intrinsic size. Drawables without an
        /// intrinsic size, such as a plain colour, get a 1 by 1 bitmap.
        /// </summary>
        public static Bitmap DrawableToBitmap(Drawable drawable)
        {
            Bitmap bitmap = null;

            if (drawable is BitmapDrawable)
            {
                BitmapDrawable bitmapDrawable = (BitmapDrawable)drawable;
                if (bitmapDrawable.Bitmap != null)
                {
                    return bitmapDrawable.Bitmap;
                }
            }

            if (drawable.IntrinsicWidth <= 0 || drawable.IntrinsicHeight <= 0)
            {
                bitmap = Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888); // Single color bitmap will be created of 1x1 pixel
            }
            else
            {
                bitmap = Bitmap.CreateBitmap(drawable.IntrinsicWidth, drawable.IntrinsicHeight, Bitmap.Config.Argb8888);
            }

            Canvas canvas = new Canvas(bitmap);
            drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
            drawable.Draw(canvas);
            return bitmap;
        }
    }
}
