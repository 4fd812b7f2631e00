/*
 * Runs the app's main screen, a drawer-driven shell that adds a map fragment and an issues
 * fragment to one content frame once and then switches between them by hiding one and showing the
 * other. OnCreate sets up the toolbar, the drawer menu (a different one for inspectors), both
 * fragments and the default sort, then schedules background update and send alarms on a worker
 * thread. Static sort and filter fields hold class-level state that SetDataUser and SetDefaultSort
 * fill in. Drawer selections go through the CurrentSatusId setter, which brings the issues
 * fragment forward and reloads it. The search box reaches the issues fragment through a 1.5-second
 * debounce timer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Core.Framework.DomainModel;
using MapCheck.Droid.BroadcastRecevers;
using MapCheck.Droid.Framework.Helpers;
using MapCheck.Droid.Fragments;
using MapCheck.Droid.Services;
using MapCheck.Droid.Views.SearchView;
using MapCheck.Droid.Views.SearchView.Utils;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using static Android.Widget.AdapterView;
using static Android.Widget.TextView;
using MapFragment = MapCheck.Droid.Fragments.MapFragment;

namespace MapCheck.Droid.Activitys
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled, so the activity is not
    /// recreated and the fragment fields set in OnCreate survive a rotation.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/Theme.DesignDemo",
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : AppCompatActivity, IOnMapReadyCallback, IMenuItemOnActionExpandListener
    {
        /// <summary>
        /// Toolbar title of the issues list, read from resources in OnCreate; OnPrepareOptionsMenu
        /// also compares it with menuTitle to tell whether the issues menu has already been built.
        /// </summary>
        public string RmTitle;
        private const string ProfilTitle = "Профиль";
        private const string MapTitle = "Карта";
        public static Location UserPosition;

        /// <summary>
        /// True for 2000 ms after a first Back press; a second press inside that window leaves for
        /// the home screen.
        /// </summary>
        private bool isHomeBack;
        /// <summary>
        /// Remembers which fragment's menu was last prepared, so the issues menu is inflated once
        /// per switch and not on every InvalidateOptionsMenu.
        /// </summary>
        private string menuTitle;

        /// <summary>
        /// Set by the drawer: true for the offline item, false for the issues item.
        /// </summary>
        public bool IsOfflineIssue;

        /// <summary>
        /// Fragment now visible; ShowFragment hides it in the same transaction that shows the next
        /// one.
        /// </summary>
        private Android.Support.V4.App.Fragment currentFragment;
        private IssuesFragment issuesFragment;
        private MapFragment mapFragment;

        /// <summary>
        /// Search debounce timer; OnQueryTextChange replaces it with a new instance on every
        /// keystroke.
        /// </summary>
        private Timer timer = new Timer();

        private Android.Support.V7.Widget.Toolbar ToolBar;
        private DrawerLayout drawerLayout;

        private NavigationView navigationView;

        public MaterialSearchView searchView;

        private int currentStatusId = -1;
        /// <summary>
        /// The value -2 is a marker meaning "keep the stored status", so setting 3 and then -2
        /// leaves 3; any other value is stored. In every case the issues fragment is brought
        /// forward if it is not current, and its OnResume is called to reload the list.
        /// </summary>
        public int CurrentSatusId
        {
            get { return currentStatusId; }
            set
            {
                if (value != -2)
                {
                    currentStatusId = value;
                }
                if (!(currentFragment is IssuesFragment))
                {
                    ShowFragment(issuesFragment, RmTitle);
                }
                issuesFragment.OnResume();
            }
        }

        public static string SortIssue { get; set; }
        /// <summary>
        /// Empty for inspectors; for other users SetDataUser sets it to the user's id.
        /// </summary>
        public static string FilterAssignTo= string.Empty;
        /// <summary>
        /// "true" by default; SetDataUser clears it for inspectors.
        /// </summary>
        public static string FilterExport="true";
        public static ProjectModel FilterProject { get; set; }
       
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Xamarin.Essentials must be initialised with this activity before its APIs are used
            // or permission results are forwarded to it.
            Platform.Init(this, savedInstanceState);
            base.OnCreate(savedInstanceState);
            Microsoft.AppCenter.AppCenter.Start("APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));
            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            SetContentView(Resource.Layout.activity_main);            

            // If any step below throws, the error is reported to AppCenter Crashes and the
            // activity is left with whatever fields were set before the failure.
            try
            {
                RmTitle = Resources.GetString(Resource.String.rm_title);
                mapFragment = new MapFragment();
                issuesFragment = new IssuesFragment();
                ToolBar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                ToolBar.Title = RmTitle;
                SetSupportActionBar(ToolBar);
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.action_menu);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);

                searchView = FindViewById<MaterialSearchView>(Resource.Id.search_view);

                drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

                navigationView = FindViewById<NavigationView>(Resource.Id.navigation_view);
                if (navigationView != null)
                {
                    // Inspectors get a different drawer menu resource from other users.
                    navigationView.InflateMenu(SplashScreen.IsInspector ? Resource.Menu.bottom_navigationCotrol : Resource.Menu.bottom_navigation);
                    SetDataUser(navigationView);
                    navigationView.NavigationItemSelected += NavigationView_NavigationItemSelected;
                }

                // Both fragments are added once and hidden, so later switches only show or hide
                // them and each keeps its view and state; CommitAllowingStateLoss lets the commit
                // go ahead even after instance state has been saved.
                Android.Support.V4.App.FragmentTransaction fragmentTx = SupportFragmentManager.BeginTransaction();
                fragmentTx.Add(Resource.Id.content_frame, mapFragment, "map");
                fragmentTx.Hide(mapFragment);
                fragmentTx.Add(Resource.Id.content_frame, issuesFragment, "issues");
                fragmentTx.Hide(issuesFragment);
                fragmentTx.CommitAllowingStateLoss();

                // currentFragment is set first, so ShowFragment hides and shows the issues
                // fragment in one transaction and sets the toolbar title to RmTitle.
                currentFragment = issuesFragment;
                ShowFragment(issuesFragment, RmTitle);

                SetDefaultSort();
                SetAlarmBySetting();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Inspectors sort by ":desc"; all other users sort by "SortLastCheckupDate".
        /// </summary>
        private void SetDefaultSort()
        {
            if(SplashScreen.IsInspector)
            {
                SortIssue = ":desc";
            }
            else
            {
                SortIssue = "SortLastCheckupDate";
            }
        }

        /// <summary>
        /// Runs on a thread-pool task and chooses which alarms to schedule from settings that
        /// SplashScreen already holds. Setting values are compared as strings with
        /// false.ToString(), which is "False".
        /// </summary>
        private void SetAlarmBySetting()
        {
            Task.Run(() =>
            {
                if (SplashScreen.SettingDateUpdate == null)
                {
                    // The update alarm fires right away when no last-update date has been recorded
                    // and the load-update setting is "False".
                    if (SplashScreen.SettingLoadUpdate.Value == false.ToString())
                    {
                        AlarmManagerHelper.SetAlarmNotification<DataReceiver>(this, BootReceiver.UPDATE_DATA_ID, SystemClock.ElapsedRealtime(), "UpdateDataServices");
                    }
                }
                if (SplashScreen.SettingDateUpdate != null)
                {
                    if (SplashScreen.SettingLoadUpdate.Value == false.ToString())
                    {
                        DateTime dateUpdate = DateTime.ParseExact(SplashScreen.SettingDateUpdate.Value, "dd.MM.yyyy HH:mm:ss", null);
                        // When a last-update date exists, the alarm is set only if it falls on an
                        // earlier calendar day; for example, a last update on 31.05 at 23:00 and a
                        // launch on 01.06 at 00:10 sets it.
                        if (DateTime.Now.Year != dateUpdate.Year || DateTime.Now.Month != dateUpdate.Month || DateTime.Now.Day != dateUpdate.Day)
                        {
                            AlarmManagerHelper.SetAlarmNotification<DataReceiver>(this, BootReceiver.UPDATE_DATA_ID, SystemClock.ElapsedRealtime(), "UpdateDataServices");
                        }
                    }
                }
                if (SplashScreen.SettingDateSend == null)
                {
                    // On a first start, with no send date and no first-start record, the send is
                    // scheduled five minutes ahead and the start time is saved.
                    if (SplashScreen.SettingLoadSend.Value == false.ToString() && SplashScreen.SettingFirstStart == null)
                    {
                        long delay = GetTicks(DateTime.Now.AddMinutes(5));                        
                        AlarmManagerHelper.SetAlarmNotification<DataReceiver>(this, BootReceiver.UPDATE_SEND_DATA_ID, delay, "SendServices");                        

                        SplashScreen.Database.Setting.InsertOrReplaceAsync("SettingFirstStart", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                    }
                }
                if (SplashScreen.SettingDateSend == null && SplashScreen.SettingFirstStart != null)
                {
                    DateTime now = DateTime.Now;
                    DateTime firstStart = DateTime.ParseExact(SplashScreen.SettingFirstStart.Value, "dd.MM.yyyy HH:mm:ss", null);
                    DateTime afterFirstStart = firstStart.AddMinutes(5);

                    // When no send has happened yet, the send fires at once unless now is inside
                    // the five minutes after the first start; for example, with a first start at
                    // 10:00, a launch at 10:03 skips it and one at 10:06 sets it.
                    if (!(now >= firstStart && now < afterFirstStart))
                    {
                        AlarmManagerHelper.SetAlarmNotification<DataReceiver>(this, BootReceiver.UPDATE_SEND_DATA_ID, SystemClock.ElapsedRealtime(), "SendServices");
                    }
                }
                // Once a send date exists, the send alarm is set to fire right away on every
                // launch.
                if (SplashScreen.SettingDateSend != null)
                {
                    AlarmManagerHelper.SetAlarmNotification<DataReceiver>(this, BootReceiver.UPDATE_SEND_DATA_ID, SystemClock.ElapsedRealtime(), "SendServices");
                }
            });
        }

        private long GetTicks(DateTime dateTime)
        {
            // The local DateTime is formatted and parsed back as a DateTimeOffset, which applies
            // the local offset, so the result is milliseconds since 1970 UTC; any fraction of a
            // second is lost in the string.
            DateTimeOffset parsed = DateTimeOffset.Parse(dateTime.ToString());
            long delay = parsed.ToUnixTimeMilliseconds();
            return delay;
        }

        /// <summary>
        /// async void, so OnCreate does not wait: the header and the two filter fields are filled
        /// only once the user is loaded, either from the cached SplashScreen.User or from the
        /// database. Any exception is swallowed.
        /// </summary>
        private async void SetDataUser(NavigationView navigationView)
        {
            try
            {
                string version = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName;
                FindViewById<TextView>(Resource.Id.verision).Text = "Вернсия: " + version;

                View headerView = navigationView.GetHeaderView(0);
                User user = SplashScreen.User ?? (await SplashScreen.Database.User.GetAsync());
                // With no stored user, the session is cleared and the authorization screen is
                // opened.
                if (user == null) { Exit(); }

                FilterExport = SplashScreen.IsInspector ? string.Empty : "true";
                FilterAssignTo = SplashScreen.IsInspector ? string.Empty : user?.UserId.ToString();

                headerView.FindViewById<TextView>(Resource.Id.nameAccount).Text = user?.Name + " " + user?.LastName;
                headerView.FindViewById<TextView>(Resource.Id.mailAccount).Text = user?.Email;
            }
            catch { }
        }

        private void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            try
            {
                // The drawer closes first, whichever item was chosen.
                drawerLayout.CloseDrawers();

                switch (e.MenuItem.ItemId)
                {
                    case Resource.Id.rm:
                        ShowFragment(mapFragment, MapTitle);
                        break;
                    case Resource.Id.issue:
                        IsOfflineIssue = false;
                        // Both issue items go through the CurrentSatusId setter, which shows the
                        // issues fragment. -1 resets the status filter; -2 keeps the previous
                        // status while turning on offline mode.
                        CurrentSatusId = -1;
                        break;
                    case Resource.Id.offline:
                        IsOfflineIssue = true;
                        CurrentSatusId = -2;
                        break;
                    case Resource.Id.about:
                        string version = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0).VersionName;
                        Android.Support.V7.App.AlertDialog.Builder aboutBuilder = new Android.Support.V7.App.AlertDialog.Builder(this);
                        aboutBuilder.SetTitle("О программе");
                        aboutBuilder.SetMessage("Версия: " + version);
                        aboutBuilder.SetPositiveButton("Ок", (senderAlert, args) => { });
                        Dialog dialog = aboutBuilder.Create();
                        dialog.Show();
                        break;
                    case Resource.Id.exit:
                        ShowAlertExit();
                        break;
                    case Resource.Id.upload:
                        // Upload is queued only when SplashScreen reports a connection; the extra
                        // is keyed by the upload id's string form and holds the id itself.
                        if (SplashScreen.IsInternet)
                        {
                            Intent intentSend = new Intent(this, typeof(DataSendService));
                            intentSend.PutExtra(Resource.Id.upload.ToString(), Resource.Id.upload);
                            DataSendService.EnqueueWork(this, intentSend);
                        }
                        else
                        {
                            GetToast(this, "Нет интернет соединения");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Showing and hiding do not move a fragment through its resume lifecycle, so OnResume is
        /// called directly to refresh it. InvalidateOptionsMenu makes OnPrepareOptionsMenu rebuild
        /// the menu for the new fragment, and each switch is added to the back stack.
        /// </summary>
        private void ShowFragment(Android.Support.V4.App.Fragment fragment, string title)
        {
            try
            {
                ToolBar.Title = title;
                Android.Support.V4.App.FragmentTransaction fragmentTx = SupportFragmentManager.BeginTransaction();
                if (currentFragment != null) { fragmentTx.Hide(currentFragment); }
                fragmentTx.Show(fragment);
                fragmentTx.AddToBackStack(null);
                fragmentTx.CommitAllowingStateLoss();
                currentFragment = fragment;
                InvalidateOptionsMenu();
                fragment.OnResume();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Android.Resource.Id.Home:
                        drawerLayout.OpenDrawer(GravityCompat.Start); return true;
                    case Resource.Id.filter:
                        Intent intentFilter = new Intent(this, typeof(FilterSortActivity));
                        // Tells the filter screen whether it was opened from the map
                        // ("IntentMap").
                        bool currentFragmentMap = currentFragment is MapFragment;
                        intentFilter.PutExtra("IntentMap", currentFragmentMap);
                        StartActivity(intentFilter);
                        return true;
                    case Resource.Id.add:
                        StartActivity(new Intent(this, typeof(AddIssueActivity)));
                        return true;
                    default:
                        return base.OnOptionsItemSelected(item);
                }
            }
            catch
            {
                return base.OnOptionsItemSelected(item);
            }

        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            try
            {                
                // The menu is inflated only when moving to the issues fragment from something
                // else. Selecting the map just records MapTitle, so returning to the issues
                // fragment inflates the menu again.
                if (currentFragment is IssuesFragment && menuTitle != RmTitle)
                {
                    menuTitle = RmTitle;
                    if(SplashScreen.IsInspector)
                    {
                        // Inspectors get the issue menu; all other users get issue_controller.
                        MenuInflater.Inflate(Resource.Menu.issue, menu);
                    }    
                    else
                    {
                        MenuInflater.Inflate(Resource.Menu.issue_controller, menu);
                    }
                    

                    SetupSearchView(menu);
                }

                if (currentFragment is MapFragment && menuTitle != MapTitle)
                {
                    menuTitle = MapTitle;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return base.OnPrepareOptionsMenu(menu);
        }

        private void SetupSearchView(IMenu menu)
        {
            try
            {
                IMenuItem searchItem = menu.FindItem(Resource.Id.menu_search);
                searchView.SetMenuItem(searchItem);
                // Text changes, submit and clear are routed to the three handlers below.
                MaterialSearchView.QueryTextListener queryTextListener = new MaterialSearchView.QueryTextListener(OnQueryTextChange, OnQueryTextSubmit, OnQueryTextCleared);                
                searchView.SetOnQueryTextListener(queryTextListener);

                var point = searchView.GetRevealAnimationCenter();
                // Shifts the X of the returned reveal centre left by 90 dp for the inspector role
                // and by 5 dp for any other role; the choice here is made from
                // SplashScreen.User.RoleId.
                point.X -= DimensUtils.ConvertDpToPx(SplashScreen.User.RoleId == (int)RoleType.Inspector ? 90 : 5, this);                
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Debounces the search. Each keystroke stops the previous timer and starts a new 1500 ms
        /// one, so only text left unchanged for 1.5 s is searched; typing "a" then "ab" quickly
        /// searches only "ab". For non-empty text the refresh spinner turns on right away.
        /// </summary>
        private bool OnQueryTextChange(string newText)
        {
            try
            {
                timer.Stop();

                if (!string.IsNullOrEmpty(newText))
                {
                    issuesFragment.RefreshLayout.Refreshing = true;
                }

                timer = new Timer(1500);
                timer.Elapsed += (sender, e) =>
                {
                    // This runs on a System.Timers thread-pool thread, not the UI thread; the
                    // query is lower-cased before it is passed on.
                    issuesFragment.SearchItems(newText.ToLower());
                    // Stops this timer only; a newer one started meanwhile keeps running.
                    ((Timer)sender).Stop();
                };
                timer.Start();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
           

            return false;
        }
        private bool OnQueryTextSubmit(string query)
        {
            return false;
        }
        public bool OnQueryTextCleared()
        {
            return false;
        }

        public override void OnBackPressed()
        {
            try
            {
                // An open search view takes the Back press first.
                if (searchView.OnBackPressed())
                {
                    return;
                }

                if (isHomeBack)
                {
                    // Opens the home screen rather than finishing, so this activity stays alive in
                    // the background.
                    Intent intent = new Intent(Intent.ActionMain);
                    intent.AddCategory(Intent.CategoryHome);
                    StartActivity(intent);
                    return;
                }

                isHomeBack = true;
                GetToast(this, "Нажмите снова для выхода");
                // Disarms the double-press window after 2000 ms.
                new Handler().PostDelayed(() => { isHomeBack = false; }, 2000);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public static void GetToast(Context context, string text)
        {
            Toast.MakeText(context, text, ToastLength.Long).Show();
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            // Hands the ready GoogleMap to the map fragment that draws on it.
            mapFragment.Map = googleMap;
        }

        private void ShowAlertExit()
        {
            Android.Support.V7.App.AlertDialog.Builder builder = new Android.Support.V7.App.AlertDialog.Builder(this);
            builder.SetTitle("Выход");
            builder.SetMessage("Вы действительно хотите выйти?");
            builder.SetNegativeButton("Отмена", (s, e) => { });
            builder.SetPositiveButton("Ок", (s, args) => { Exit(); });
            Dialog dialog = builder.Create();
            dialog.Show();
        }

        /// <summary>
        /// Removes the stored user and two settings, then opens the authorization screen; this
        /// activity is not finished here.
        /// </summary>
        private void Exit()
        {
            SplashScreen.Database.User.Remove();
            SplashScreen.Database.Setting.Remove("SettingOffline");
            SplashScreen.Database.Setting.Remove("SettingDateUpdated");
            StartActivity(new Intent(this, typeof(AuthorizationActivity)));
        }

        /// <summary>
        /// Static so any activity can show it; the confirm button opens the system location
        /// settings and cancel does nothing.
        /// </summary>
        public static void ShowAlertGpsSetting(Activity context)
        {
            Android.Support.V7.App.AlertDialog.Builder builder = new Android.Support.V7.App.AlertDialog.Builder(context);
            builder.SetTitle("Требуется GPS");
            builder.SetMessage("Чтобы использовать геопозицию, пожалуйста, включите GPS");
            builder.SetNegativeButton("Отмена", (s, e) => { });
            builder.SetPositiveButton("Включить", (s, args) =>
            {
                var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                context.StartActivity(intent);
            });
            Dialog dialog = builder.Create();
            dialog.Show();
        }

        /// <summary>
        /// Returning true lets the action view collapse.
        /// </summary>
        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            return true;
        }

        /// <summary>
        /// Returning true lets the action view expand.
        /// </summary>
        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            return true;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Forwards the result to Xamarin.Essentials so that its pending permission requests
            // complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
