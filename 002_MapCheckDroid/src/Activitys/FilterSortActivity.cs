/*
 * Lets the user choose issue filters and a sort order, and keeps every choice in static fields on
 * MainActivity that the change handlers write to at once. OnCreate first sets the switch and radio
 * buttons from those statics and only then attaches the handlers, so restoring the screen does not
 * write anything back. Projects load asynchronously, from the local database once a settings
 * update date exists and otherwise page by page from the API. Each project becomes a radio button
 * under an "all" button, and the chosen button is turned back into a ProjectModel by matching its
 * text to a project name.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Graphics;
using Android.Content.PM;
using MapCheck.Core.Framework.Api.Models;
using System.Collections.Generic;
using MapCheck.Core.Framework.DomainModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace MapCheck.Droid.Activitys
{
    /// <summary>
    /// Portrait is fixed, and the listed configuration changes are handled without recreating the
    /// activity, so a keyboard change does not rerun OnCreate and rebuild the project buttons.
    /// </summary>
    [Activity(Label = "FiltSortActivity", Theme = "@style/Theme.DesignDemo", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class FilterSortActivity : AppCompatActivity
    {
        RadioGroup rgFilter;
        ProgressBar progressBar;
        /// <summary>
        /// Filled by SetProgectsByList; the filter handler looks up the chosen project here by
        /// name. It stays null when loading is skipped or fails.
        /// </summary>
        List<ProjectModel> projectModels;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.FiltSortLayout);

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.Title = "Фильтр и сортировки";
            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_close_red_24dp);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            progressBar = FindViewById<ProgressBar>(Resource.Id.progress_bar);

            // The switch is on whenever any assignee filter is stored, whatever its value; the
            // handler is attached only after this, so setting Checked does not rewrite the filter.
            FindViewById<SwitchCompat>(Resource.Id.CheckBoxMyAssignTo).Checked = !String.IsNullOrEmpty(MainActivity.FilterAssignTo);
            FindViewById<SwitchCompat>(Resource.Id.CheckBoxMyAssignTo).CheckedChange += (s, e) =>
            {
                // Checking stores the signed-in user's UserId as text; unchecking stores an empty
                // string, which the restore above reads back as off.
                MainActivity.FilterAssignTo = e.IsChecked ? SplashScreen.User.UserId.ToString() : String.Empty;
            };

            // A null or empty export filter selects rbExportNull; any other stored value selects
            // rbExport1, whose handler only ever stores "true".
            FindViewById<RadioButton>(String.IsNullOrEmpty(MainActivity.FilterExport) ? Resource.Id.rbExportNull : Resource.Id.rbExport1).Checked = true;

            // Runs before the sort handler is attached, so restoring the selection does not fire
            // RgSort_CheckedChange.
            SetRbSort();

            var rgSort = FindViewById<RadioGroup>(Resource.Id.radio_group2);
            rgSort.CheckedChange += RgSort_CheckedChange;

            rgFilter = FindViewById<RadioGroup>(Resource.Id.radio_group1);
            rgFilter.CheckedChange += RgFilter_CheckedChange;

            var rgFilterExport = FindViewById<RadioGroup>(Resource.Id.radio_group3);
            rgFilterExport.CheckedChange += RgFilterExport_CheckedChange;

            // SetProgectsByList is async void, so OnCreate returns while projects are still
            // loading and the progress bar stays visible until loading ends.
            SetProgectsByList(projectModels);
        }

        /// <summary>
		/// Filter sort on radio button
		/// </summary>
        private void SetRbSort()
        {
            // The strings must match those written by RgSort_CheckedChange; an empty string means
            // the associated-project order, and an unknown value leaves no sort button checked.
            switch (MainActivity.SortIssue)
            {
                case "":
                    FindViewById<RadioButton>(Resource.Id.rAssociatedProject).Checked = true;
                    break;
                case ":desc":
                    FindViewById<RadioButton>(Resource.Id.rНewerFirst).Checked = true;
                    break;
                case "SortAlphabet":
                    FindViewById<RadioButton>(Resource.Id.rByAlphabet).Checked = true;
                    break;
                case "SortDistance":
                    FindViewById<RadioButton>(Resource.Id.rByDistance).Checked = true;
                    break;
                case "SortLastCheckupDate":
                    FindViewById<RadioButton>(Resource.Id.rByLastCheckupDate).Checked = true;
                    break;
                default: break;
            }
        }

        private void RgFilterExport_CheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            // Only the two export buttons change the filter; any other id leaves it as it was.
            switch (e.CheckedId)
            {
                case Resource.Id.rbExportNull:
                    MainActivity.FilterExport = string.Empty;
                    break;
                case Resource.Id.rbExport1:
                    MainActivity.FilterExport = "true";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Get and print project names
        /// </summary>
        /// <param name="projectModels"></param>
        private async void SetProgectsByList(List<ProjectModel> projectModels)
        {

            var offline = await SplashScreen.Database.Setting.GetAsync("SettingOffline");

            // With a stored settings update date, the projects come from the current user's local
            // database rows, each holding a project serialized as JSON.
            if (SplashScreen.SettingDateUpdate != null)
            {
                var projectDBs = await SplashScreen.Database.Project.GetListAsync(SplashScreen.User.Id);
                this.projectModels = projectDBs.Select(e => JsonConvert.DeserializeObject<ProjectModel>(e.Json)).ToList();
            }
            else
            {

                try
                {

                    // Without internet the field keeps its previous value, normally null, so no
                    // buttons are built; the progress bar is hidden here because
                    // SetProgectsOnFilter then returns before hiding it.
                    if (SplashScreen.IsInternet)
                    {
                        this.projectModels = await GetAllProjectsAsync();
                    }
                    else
                    {
                        progressBar.Visibility = Android.Views.ViewStates.Gone;

                        MainActivity.GetToast(this, "Нет интернет соединения. Подключитесь к стабильному интернет соединению и включите оффлайн режим");
                    }

                }
                catch
                {
                    // Any exception from the API load, including one during paging, gives the same
                    // outcome as having no internet.
                    progressBar.Visibility = Android.Views.ViewStates.Gone;

                    MainActivity.GetToast(this, "Возникла ошибка при получении доступных районов");
                }
            }

            SetProgectsOnFilter(this.projectModels);

        }

        public static Task<List<ProjectModel>> GetAllProjectsAsync()
        {
            // The paging runs on the thread pool, and the caller resumes with the list once all
            // pages are read or paging stops.
            return Task.Run(async () =>
            {
                var result = new List<ProjectModel>();
                var totalCount = 0;

                // Pages of 25 are requested with the number already collected as the offset, for
                // example 0, 25, 50 until 60 of 60 are held. A failed or empty page ends the
                // paging with the projects collected so far.
                do
                {
                    var data = await SplashScreen.ApiClient.Project.GetProgectsAsync(result.Count, 25);

                    if (data.StatusCod == System.Net.HttpStatusCode.OK)
                    {
                        totalCount = data.Count;

                        result.AddRange(data.Progects);
                    }

                    if (data.StatusCod != System.Net.HttpStatusCode.OK || data.Progects.Count == 0)
                        break;

                } while (totalCount > result.Count);

                // Projects whose parent has Id 2 are removed from the result, together with the
                // project of Id 2 itself.
                var parentProjects = result.Where(e => e.Parent?.Id == 2).ToList();

                parentProjects.Add(result.FirstOrDefault(e => e.Id == 2));

                foreach (var item in parentProjects)
                {
                    result.Remove(item);
                }

                return result;

            });
        }

        /// <summary>
        /// Set project on filter
        /// </summary>
        /// <param name="projectModels"></param>
        private void SetProgectsOnFilter(List<ProjectModel> projectModels)
        {
            try
            {
                // A null list returns at once and skips the lines below that show the group and
                // hide the progress bar.
                if (projectModels == null) return;

                // This button stands for no project filter; unless a project has the same name,
                // selecting it stores null in FilterProject.
                var rbAll = new RadioButton(this) { Text = "Все" };
                rgFilter.AddView(rbAll);

                foreach (ProjectModel project in projectModels)
                {
                    var rbn = new RadioButton(this) { Text = project.Name };
                    rgFilter.AddView(rbn);
                }

                // Checking a button here fires RgFilter_CheckedChange, which was attached in
                // OnCreate, so FilterProject is replaced by the freshly loaded project of the same
                // name, or stays null for the first button.
                if (MainActivity.FilterProject == null) rbAll.Checked = true;
                else
                {
                    // Buttons are matched by name, stopping at the first hit; if the stored
                    // project is no longer in the list, no button is checked.
                    for (int i = 0; i < rgFilter.ChildCount; i++)
                    {
                        var rBtn = (RadioButton)rgFilter.GetChildAt(i);

                        if (MainActivity.FilterProject.Name == rBtn.Text)
                        {
                            rBtn.Checked = true;
                            break;
                        }
                    }
                }
            }
            catch { }

            // The group is shown even after an exception, with whatever buttons were added before
            // it.
            rgFilter.Visibility = Android.Views.ViewStates.Visible;
            progressBar.Visibility = Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Sort on RadioGroup CheckId
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RgSort_CheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            // Each case writes the string that SetRbSort maps back to the same button, so the two
            // must stay in step when a sort is added.
            switch (e.CheckedId)
            {
                case Resource.Id.rНewerFirst:
                    MainActivity.SortIssue = ":desc";
                    break;
                case Resource.Id.rAssociatedProject:
                    MainActivity.SortIssue = string.Empty;
                    break;
                case Resource.Id.rByAlphabet:
                    MainActivity.SortIssue = "SortAlphabet";
                    break;
                case Resource.Id.rByDistance:
                    MainActivity.SortIssue = "SortDistance";
                    break;
                case Resource.Id.rByLastCheckupDate:
                    MainActivity.SortIssue = "SortLastCheckupDate";
                    break;
            }
        }

        /// <summary>
        /// Filtr on RadioGriup CheckId
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RgFilter_CheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            try
            {
                // -1 is the group's id for no checked button, as after the check is cleared.
                if (e.CheckedId == -1) return;

                for (int i = 0; i < rgFilter.ChildCount; i++)
                {
                    var rBtn = (RadioButton)rgFilter.GetChildAt(i);

                    // The checked id is matched against each child's view Id, and the project is
                    // then found by the button text; if two projects share a name, the first one
                    // is used.
                    if (rBtn.Id == e.CheckedId)
                    {
                        var project = projectModels.FirstOrDefault(p => p.Name == rBtn.Text);
                        MainActivity.FilterProject = project;
                        break;
                    }
                }
            }
            catch { }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;

            // Home shows the close icon set in OnCreate; the handlers have already stored every
            // choice, so leaving needs no saving step.
            if (id == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

    }
}
