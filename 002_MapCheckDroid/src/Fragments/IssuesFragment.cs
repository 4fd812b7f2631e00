/*
 * Shows a list of issues that pages in from a remote API when SplashScreen.SettingDateUpdate is
 * null, and is read from the local database otherwise. OnRefresh runs on resume, on
 * pull-to-refresh, on a new search and on events from the two sync services. It reads the device
 * position, resets paging to page 1 and calls SetDataAdapter. OnScroll asks for the next page once
 * the last row comes into view. SetDataAdapter fetches on a worker thread and applies the rows on
 * the UI thread, where the freshLoads counter drops results that a newer page-1 load has replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Microsoft.AppCenter.Crashes;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Core.Framework.DomainModel;
using MapCheck.Core.Framework.Helpers.Models;
using MapCheck.Droid.Activitys;
using MapCheck.Droid.Adapters;
using MapCheck.Droid.Services;
using Plugin.Geolocator;
using Xamarin.Essentials;
using Button = Android.Widget.Button;

namespace MapCheck.Droid.Fragments
{
    public class IssuesFragment
        : Fragment
          , SwipeRefreshLayout.IOnRefreshListener
          , AbsListView.IOnScrollListener
    {
        /// <summary>
        /// Page state. In online mode this field is replaced by the server's paginator after each
        /// fresh load, so PageCount comes from the server. OnScroll increments PageNumber on this
        /// same object before passing it to SetDataAdapter.
        /// </summary>
        private PaginationModel pagination;
        /// <summary>
        /// True while a scroll-triggered load is running, so that OnScroll does not start a second
        /// one. It is cleared by the UI callback in SetDataAdapter, by
        /// InsertOrRemoveFooterView(false) and at the end of OnScroll.
        /// </summary>
        private bool isLoding = false;
        /// <summary>
        /// Counts fresh loads (page 1), so a page that was loading when a fresh load started is
        /// dropped.
        /// </summary>
        private int freshLoads;
        /// <summary>
        /// Page size sent to the API; the offline query takes no limit.
        /// </summary>
        private const int limit = 25;
        /// <summary>
        /// Search text from SearchItems. It is passed to the API, to the database list query and to
        /// the offline count query, and it stays set for later refreshes.
        /// </summary>
        private string filter;
        /// <summary>
        /// Static, so shared by every instance of this fragment. It is set false on resume and true
        /// on pause.
        /// </summary>
        static bool IsBackground = false;

        TextView txtMessage;

        IssuesListAdapter adapter;
        ListView listView;
        public SwipeRefreshLayout RefreshLayout;
        /// <summary>
        /// Inflated once and attached to the list only while an online next-page load is running.
        /// </summary>
        private View footerView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view itself.
            View view = inflater.Inflate(Resource.Layout.fragment_list_events, container, false);
            try
            {
                // Subscribes to a static event; the handler returns early while RefreshLayout is
                // still null.
                DataSendService.SyncChanged += DataSendIntentService_SyncChanged;

                var fab = view.FindViewById<Android.Support.Design.Widget.FloatingActionButton>(Resource.Id.fabSearch);
                fab.Click += Fab_Button_Click;

                this.txtMessage = view.FindViewById<TextView>(Resource.Id.textListMessage);

                this.RefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refreshView);
                this.RefreshLayout.SetColorSchemeResources(Resource.Color.primary_dark);
                this.RefreshLayout.SetOnRefreshListener(this);

                this.listView = view.FindViewById<ListView>(Resource.Id.listViewIssues);
                this.listView.Adapter = adapter = new IssuesListAdapter(this.Activity);
                this.listView.ItemClick += ListIssues_ItemClick;
                this.listView.SetOnScrollListener(this);

                // The list is passed as parent only so the footer gets its layout params; the
                // footer is not attached here.
                this.footerView = inflater.Inflate(Resource.Layout.footer_view, listView, false);

                DataUpdateService.SyncChanged += DataUpdateService_SyncChanged;
            }
            catch (Exception ex)
            {
                // A setup failure is reported and the view is still returned, possibly with some
                // fields left unset.
                Crashes.TrackError(ex);
            }
            return view;
        }

        private void DataUpdateService_SyncChanged(object sender, EventArgs e)
        {
            // Update-service events reload the list only while the fragment is not paused.
            if (!IsBackground)
            {
                OnRefresh();
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            IsBackground = false;
            // Every resume starts a page-1 load, which also reads the device position again.
            OnRefresh();
        }

        public override void OnPause()
        {
            base.OnPause();
            IsBackground = true;
        }

        /// <summary>
        /// Page 1 clears the adapter and bumps freshLoads on the calling thread before the worker
        /// starts. The returned task completes once the UI update is queued with RunOnUiThread, not
        /// necessarily once it has run.
        /// </summary>
        public Task SetDataAdapter(PaginationModel pagination)
        {
            if (this.adapter == null)
            {
                this.adapter = new IssuesListAdapter(this.Activity);
            }
            if (pagination.PageNumber == 1)
            {
                this.adapter.ClearItems();
                freshLoads++;
            }
            // Example: a page-2 load captures load = 3, then a pull-to-refresh raises freshLoads
            // to 4. When page 2's rows arrive, the UI callback sees 3 != 4 and discards them, so
            // old rows are not appended to the new list.
            var load = freshLoads;
            this.txtMessage.Text = string.Empty;

            return Task.Run(async () =>
            {
                int statusId = ((MainActivity)this.Activity).CurrentSatusId;
                List<IssueModel> items = new List<IssueModel>();
                try
                {
                    // A null SettingDateUpdate selects online mode; any other value reads from the
                    // offline database.
                    if (SplashScreen.SettingDateUpdate == null)
                    {
                        if (SplashScreen.IsInternet)
                        {
                            // -1 is sent when no project filter is chosen.
                            var projectId = MainActivity.FilterProject == null ? -1 : MainActivity.FilterProject.Id;
                            var obj = await SplashScreen.ApiClient.Issue.GetListIssuesAsync(
                                limit,
                                pagination.PageNumber,
                                statusId,
                                this.filter,
                                MainActivity.SortIssue,
                                projectId,
                                   MainActivity.FilterAssignTo,
                                   MainActivity.FilterExport);


                            if (obj.StatusCod == HttpStatusCode.OK)
                            {
                                // On any status other than OK the list stays empty, so page 1
                                // shows the not-found message.
                                items = obj.Issues;
                            }

                            // The paginator is kept even when the status is not OK, since OnScroll
                            // compares the next page number with its PageCount; a dropped page
                            // leaves the fresh load's.
                            if (load == freshLoads)
                                this.pagination = obj.Paginator;
                        }
                        else
                        {
                            // With no connection, a toast is shown and the empty list still goes
                            // through the UI callback below.
                            this.Activity.RunOnUiThread(() =>
                            {
                                MainActivity.GetToast(this.Activity, "Нет интернет соединения. Подключитесь к стабильному интернет соединению и включите оффлайн режим");
                            });
                        }
                    }
                    else
                    {
                        // Without a known position, a default LatLonModel is passed to the query.
                        var position = MainActivity.UserPosition == null ? new LatLonModel() : new LatLonModel() { Latitude = MainActivity.UserPosition.Latitude, Longitude = MainActivity.UserPosition.Longitude };
                        // The offline query takes no page number or limit, so it returns every
                        // matching row.
                        var data = await SplashScreen.Database.Issue.GetListAllAsync(
                            SplashScreen.User.Id,
                            statusId,
                            this.filter,
                            MainActivity.SortIssue,
                            MainActivity.FilterProject == null ? string.Empty : MainActivity.FilterProject.Name,
                            ((MainActivity)this.Activity).IsOfflineIssue,
                            MainActivity.FilterAssignTo,
                            SplashScreen.User.RoleId,
                            MainActivity.FilterExport,
                            position);
                        // Rows whose stored Json is empty are left out by SetItemsOffline.
                        items = this.SetItemsOffline(data);
                    }

                    this.Activity.RunOnUiThread(() =>
                    {
                        // freshLoads is compared on the UI thread, so a page-1 call made after
                        // this load started wins.
                        if (load != freshLoads)
                            return;
                        if (pagination.PageNumber == 1 && items.Count == 0)
                        {
                            this.txtMessage.Text = "Не найдено";
                        }
                        if (SplashScreen.SettingDateUpdate == null)
                        {
                            this.adapter.AddItems(items);
                        }
                        else
                        {
                            // Offline mode hands the full result set to AddAllItems instead of
                            // appending a page.
                            this.adapter.AddAllItems(items);
                        }
                        this.adapter.NotifyDataSetChanged();
                        if (pagination.PageNumber == 1)
                        {
                            // The entry animation runs only for a fresh list, not for appended
                            // pages.
                            this.listView.StartLayoutAnimation();
                        }
                        this.isLoding = false;

                    });
                }
                catch
                {
                    // Any failure while fetching or converting shows a generic error toast.
                    this.Activity.RunOnUiThread(() =>
                    {
                        MainActivity.GetToast(this.Activity, "Ошибка при получении данных");
                    });
                }
            });
        }


        private void DataSendIntentService_SyncChanged(object sender, System.EventArgs e)
        {
            // A null RefreshLayout means the view has not been created yet, so there is nothing to
            // reload.
            if (RefreshLayout == null)
            {
                return;
            }
            this.Activity.RunOnUiThread(() =>
            {
                this.OnRefresh();
            });
        }

        private void Fab_Button_Click(object sender, EventArgs e)
        {
            // A failed cast or a missing search view is ignored.
            try
            {
                ((MainActivity)this.Activity).searchView.ShowSearch();
            }
            catch
            {

            }

        }

        private void ListIssues_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // Taps are ignored during a refresh, because the adapter may have been cleared and
                // e.Position may no longer match a row.
                if (this.RefreshLayout.Refreshing)
                {
                    return;
                }

                this.CloseKeyBoard((View)sender);

                var item = this.adapter.Items[e.Position];
                ((MainActivity)this.Activity).searchView.ClearFocus();
                Intent intent;
                // Inspectors open the edit screen. Other users open the checkup screen with the
                // subject and the comment custom field, which is null when that field is absent.
                if (SplashScreen.IsInspector)
                {
                    intent = new Intent(this.Activity, typeof(EditInspectorIssueActivity));
                }
                else
                {
                    intent = new Intent(this.Activity, typeof(CheckupActivity));
                    intent.PutExtra("IntentIssueSubject", item.Subject);
                    intent.PutExtra("IntentIssueComment", (string)item.CustomFields.FirstOrDefault(v => v.Id == (int)Core.Framework.Enums.CustomFields.Comment)?.Value);
                }
                intent.PutExtra("IntentItemId", item.Id);
                this.Activity.StartActivity(intent);

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Called for every scroll event. It toggles pull-to-refresh and, near the end of the list,
        /// loads more rows.
        /// </summary>
        public async void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            try
            {
                View firstChild = view.GetChildAt(0);
                if (firstChild == null)
                {
                    return;
                }
                int topY = Convert.ToInt32(firstChild.GetY());
                // Example: with row 0 at Y 0, swipe-to-refresh is enabled. Scrolled a few pixels
                // down, Y is negative, so it is disabled and a swipe mid-list does not reload.
                this.RefreshLayout.Enabled = (view.FirstVisiblePosition == 0) && (topY == 0);

                int currentEvents = this.adapter.Items.Count;
                var statusId = ((MainActivity)this.Activity).CurrentSatusId;
                // Exactly one row never triggers a further load; zero rows still can.
                if (currentEvents == 1)
                {
                    return;
                }

                // Example: with 25 rows, the last visible position 24 meets currentEvents - 1.
                // listView.Count also counts the footer, and isLoding blocks re-entry.
                if (view.LastVisiblePosition != AbsListView.InvalidPosition && view.LastVisiblePosition >= currentEvents - 1 && this.listView.Count >= currentEvents && !isLoding)
                {
                    this.isLoding = true;
                    if (SplashScreen.SettingDateUpdate == null)
                    {
                        // PageNumber is incremented before the bound check. Example: PageCount 3
                        // and PageNumber 3 becomes 4, which is greater than 3, so no request is
                        // made.
                        this.pagination.PageNumber += 1;
                        if (this.pagination.PageNumber > this.pagination.PageCount)
                        {
                            return;
                        }

                        // The footer marks the load, and InsertOrRemoveFooterView also sets
                        // isLoding to match.
                        this.InsertOrRemoveFooterView(true);
                        await SetDataAdapter(this.pagination);
                        this.InsertOrRemoveFooterView(false);
                    }
                    else
                    {
                        var project = MainActivity.FilterProject == null ? string.Empty : MainActivity.FilterProject.Name;

                        // Offline mode decides whether more rows exist by comparing the database
                        // count with the rows already shown.
                        var countItemFromStatus = await SplashScreen.Database.Issue.GetCountByStatusAsync(
                            SplashScreen.User.Id,
                            statusId,
                            this.filter,
                            project,
                            MainActivity.FilterExport,
                            MainActivity.FilterAssignTo,
                            ((MainActivity)this.Activity).IsOfflineIssue);

                        if (countItemFromStatus <= currentEvents)
                        {
                            return;
                        }
                        // A page number above 1 only keeps SetDataAdapter from clearing the
                        // adapter, because the offline query returns every row.
                        pagination.PageNumber += 1;
                        await SetDataAdapter(this.pagination);
                    }
                    this.isLoding = false;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Adds or removes the loading footer and sets isLoding to the same value. Exceptions from
        /// the list are swallowed.
        /// </summary>
        public void InsertOrRemoveFooterView(bool isLoad)
        {
            try
            {
                this.isLoding = isLoad;
                if (this.isLoding)
                {
                    this.listView.AddFooterView(this.footerView);
                }
                else
                {
                    this.listView.RemoveFooterView(this.footerView);
                }
            }
            catch
            {

            }
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {

        }

        public void OnRefresh()
        {
            // Runs on the UI thread, and the async lambda's awaits resume there, so the Refreshing
            // flag and the view updates stay on the UI thread.
            this.Activity.RunOnUiThread(async () =>
            {
                try
                {
                    this.RefreshLayout.Refreshing = true;
                    try
                    {
                        if (CrossGeolocator.Current.IsGeolocationEnabled && CrossGeolocator.Current.IsGeolocationAvailable)
                        {
                            // Waits at most one second for a position. A timeout or any other
                            // failure falls into the catch and clears the position.
                            var coordinates = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(1));
                            MainActivity.UserPosition = new Location(coordinates.Latitude, coordinates.Longitude);
                        }
                        else
                        {
                            MainActivity.UserPosition = null;
                            // With GPS off or unavailable, the settings alert is shown on each
                            // refresh.
                            MainActivity.ShowAlertGpsSetting(this.Activity);
                        }
                    }
                    catch
                    {
                        MainActivity.UserPosition = null;
                    }

                    // A new page-1 model replaces the current one, and SetDataAdapter clears the
                    // list and bumps freshLoads.
                    this.pagination = new PaginationModel { PageNumber = 1 };
                    await this.SetDataAdapter(this.pagination);
                }
                catch
                {

                }
                finally
                {
                    // The spinner is cleared after the load task finishes, whether it succeeded or
                    // failed.
                    this.RefreshLayout.Refreshing = false;
                }
            });

        }

        /// <summary>
        /// Converts database rows by deserializing their stored JSON. It copies the row's IsUpdate
        /// flag and uses the row Id when the JSON Id is 0. Any exception returns an empty list,
        /// dropping rows already converted.
        /// </summary>
        List<IssueModel> SetItemsOffline(List<Issue> items)
        {
            try
            {
                var result = new List<IssueModel>();
                foreach (var item in items)
                {
                    if (!string.IsNullOrEmpty(item.Json))
                    {
                        var issue = Newtonsoft.Json.JsonConvert.DeserializeObject<IssueModel>(item.Json);
                        issue.IsUpdateOffline = item.IsUpdate;
                        if (issue.Id == 0)
                        {
                            issue.Id = item.Id;
                        }

                        result.Add(issue);
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return new List<IssueModel>();
            }
        }



        /// <summary>
        /// Stores the search text and reloads from page 1. The text then applies to later refreshes
        /// and scroll loads too.
        /// </summary>
        public void SearchItems(string filter)
        {
            this.filter = filter;
            this.OnRefresh();
        }

        private void CloseKeyBoard(View view)
        {
            InputMethodManager imm = (InputMethodManager)this.Activity.GetSystemService(Context.InputMethodService);
            // NotAlways asks the system to hide the keyboard unless the user opened it explicitly.
            imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
        }
    }
}
