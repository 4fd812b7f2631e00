/*
 * Shows the screen for carrying out an event. It has two tabs, "removal" and "obstacle to
 * removal". Both are built from the item id and issue subject passed in the intent, and the first
 * tab also receives the issue comment. On each resume, until a position is known, a background
 * task asks the geolocator for a fix and stores it in the public Position field. Depending on the
 * result, it shows a toast, shows the GPS-settings dialog, requests location permissions, or
 * retries after an exception.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Widget;
using Com.Karumi.Dexter;
using Com.Karumi.Dexter.Listener;
using Com.Karumi.Dexter.Listener.Multi;
using MapCheck.Droid.Adapters;
using MapCheck.Droid.Fragments;
using MapCheck.Droid.Listeners;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MapCheck.Droid.Activitys
{
    [Activity(Label = "CheckupActivity", Theme = "@style/Theme.DesignDemo", 
        ScreenOrientation = ScreenOrientation.Portrait, 
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
    public class CheckupActivity : AppCompatActivity, IMultiplePermissionsListener
    {
        /// <summary>
        /// Written from a background task in SetMyPosition; it stays null until a fix arrives.
        /// </summary>
        public Position Position;
        /// <summary>
        /// Public so that code outside the activity can show or hide the loading overlay.
        /// </summary>
        public FrameLayout LoadingLayout;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.layout_checkup);

            var supportToolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            supportToolbar.Title = "Выполнение события";
            SetSupportActionBar(supportToolbar);

            SupportActionBar.SetHomeAsUpIndicator(Resource.Mipmap.Item_BackRed);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            var tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            var viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);
            SetUpViewPager(viewPager);
            tabLayout.SetupWithViewPager(viewPager);

            LoadingLayout = FindViewById<FrameLayout>(Resource.Id.layout_loading);
            // The empty handler makes the overlay absorb taps instead of passing them to the tabs
            // below.
            LoadingLayout.Click += (s, e) => { };
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Once a position is stored, later resumes don't look it up again; while it is still
            // null, every resume tries again.
            if (Position != null)
                return;
            try
            {
                SetMyPosition();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Задание координат текущего местоположения
        /// </summary>
        private void SetMyPosition()
        {
            // The lookup runs on a pool thread, so any UI work inside is sent back through
            // RunOnUiThread.
            Task.Run(async () =>
            {
                try
                {
                    if (CrossGeolocator.Current.IsGeolocationAvailable)
                    {
                        if (CrossGeolocator.Current.IsGeolocationEnabled)
                        {
                            // A one-second timeout keeps each attempt short; exceeding it ends up
                            // in the catch below.
                            var position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(1));
                            if (position != null)
                            {
                                Position = position;
                                return;
                            }
                            // A null fix is reported but not retried here; the next resume tries
                            // again because Position is still null.
                            RunOnUiThread(() =>
                            {
                                MainActivity.GetToast(this, "Не удалось получить Ваше местоположение");
                            });
                        }
                        else RunOnUiThread(() =>
                        {
                            // Geolocation is available but turned off, so the user is sent toward
                            // the location settings.
                            MainActivity.ShowAlertGpsSetting(this);
                        });
                    }
                    else
                        RunOnUiThread(() =>
                        {
                            //Запрос на определение местоположения.
                            CheckPermissionLocation();
                        });
                }
                catch (Exception ex)
                {
                    // A lookup that fails, as on a timeout without a fix, is tried again a second
                    // later while the screen is open.
                    Crashes.TrackError(ex);
                    await Task.Delay(1000);
                    // IsFinishing stops the retry loop once the activity is closing; each retry
                    // starts a new background task.
                    if (!IsFinishing)
                        SetMyPosition();
                }
            });
        }

        private void CheckPermissionLocation()
        {
            // Asks only for the two location permissions; what the user chooses is not handled,
            // because OnPermissionsChecked is empty.
            Dexter.WithActivity(this)
                .WithPermissions(Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessFineLocation)
                .WithListener(this)
                .WithErrorListener(new ErrorPermissionListener()).Check();
        }

        private void SetUpViewPager(ViewPager viewPager)
        {
            var adapter = new TabCheckupAdapter(SupportFragmentManager);
            string issueComment = Intent.GetStringExtra("IntentIssueComment");
            string issueSubject = Intent.GetStringExtra("IntentIssueSubject");
            // A missing item id becomes 0 and is passed to both fragments as is.
            int itemId = Intent.GetIntExtra("IntentItemId", 0);
            adapter.AddFragment(new CheckupFragment(itemId, issueSubject, issueComment), "Вывоз");
            // Only this tab gets the subject without the issue comment.
            adapter.AddFragment(new CheckupBarrierFragment(itemId, issueSubject), "Препятствие для вывоза");
            viewPager.Adapter = adapter;
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // The toolbar's up arrow acts the same as the system back button.
                    OnBackPressed();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
        
        public void OnPermissionRationaleShouldBeShown(IList<PermissionRequest> p0, IPermissionToken token)
        {
            // The request continues without showing any rationale to the user.
            token.ContinuePermissionRequest();
        }

        public void OnPermissionsChecked(MultiplePermissionsReport p0)
        {

        }
    }
}
