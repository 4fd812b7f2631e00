/*
 * Edits one issue record in a form. When the screen opens, InitDataViews loads the record from one
 * of three places: the API when no offline update date is set, the locally queued "added" record
 * when the id is negative, or otherwise the local issue table. It then fills the text boxes, the
 * status spinner and the three yes/no spinners, and the photo grid. The user can take photos, pick
 * a date and save. SendObject writes the edited Issue back either into the pending AddIssue JSON
 * or into the local Issue and UpdatedIssues tables, then enqueues a background service. The fields
 * Issue, AddIssue, uploadsPhotos and itemsSlidePhoto are shared by loading, photo handling and
 * saving, and isInit holds spinner validation off until loading has finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Karumi.Dexter;
using Com.Karumi.Dexter.Listener;
using Com.Karumi.Dexter.Listener.Multi;
using Com.Wdullaer.Materialdatetimepicker.Date;
using FR.Ganfra.Materialspinner;
using MapCheck.Core.Framework;
using MapCheck.Core.Framework.Api;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Core.Framework.DomainModel;
using MapCheck.Core.Framework.Helpers;
using MapCheck.Droid.Adapters;
using MapCheck.Droid.BroadcastRecevers;
using MapCheck.Droid.Fragments;
using MapCheck.Droid.Framework.Helpers;
using MapCheck.Droid.Listeners;
using MapCheck.Droid.Services;
using MapCheck.Droid.Views;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using AddIssue = MapCheck.Core.Framework.DomainModel.AddIssue;
using DatePickerDialog = Com.Wdullaer.Materialdatetimepicker.Date.DatePickerDialog;

namespace MapCheck.Droid.Activitys
{
    /// <summary>
    /// Portrait only. Orientation, screen size and keyboard changes are declared as handled by the
    /// activity, so those changes do not recreate it, and in-memory state such as Issue and
    /// uploadsPhotos is kept across them.
    /// </summary>
    [Activity(Label = "EditInspectorIssueActivity", Theme = "@style/Theme.DesignDemo",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class EditInspectorIssueActivity : AppCompatActivity, DatePickerDialog.IOnDateSetListener, IMultiplePermissionsListener
    {
        /// <summary>
        /// First entry of every yes/no list. A spinner whose selection fails
        /// ValidateData.IsValideSpinnerData gets the message below as its Error text.
        /// </summary>
        private const string NotVariables = "Не выбрано";
        private const string SelecetValueErrorMessage = "Значение не может быть 'Не выбрано'";
        /// <summary>
        /// True only when the record came from the local issue table with its IsUpdate flag set. In
        /// that case its stored Uploads are shown as photos, and SendObject always rebuilds Uploads
        /// from the update queue.
        /// </summary>
        private bool IsUpdateIssueOffline;
        /// <summary>
        /// Stays true until InitDataViews reaches its finally block, so the selections set while
        /// loading do not raise validation errors on the spinners.
        /// </summary>
        bool isInit = true;
       
        /// <summary>
        /// The record being edited. InitDataViews assigns it, the photo handlers add attachments to
        /// it, and SendObject mutates it in place before serialising it.
        /// </summary>
        IssueAttachmentsModel Issue;
        /// <summary>
        /// Statuses offered in the status spinner, built by SetStatuses. SendObject maps the
        /// selected spinner text back to an id by matching names in this list.
        /// </summary>
        IssueUserStatusesModel userIssueStatuses;
        /// <summary>
        /// Display names for the status spinner, in the same order as userIssueStatuses.
        /// </summary>
        private List<string> issueSatuses = new List<string>();
        /// <summary>
        /// One list backs all three yes/no spinners. A stored custom field value is turned into a
        /// spinner position by its index here, for example a stored "Да" gives position 1.
        /// </summary>
        private List<string> listYesNo = new List<string> {NotVariables,"Да", "Нет" };
        /// <summary>
        /// Photo URLs or paths passed to SlidePhotosActivity. The code keeps this list in the same
        /// order as Issue.IssueAttachments.Attachments, so an attachment's index can be used as the
        /// slide index.
        /// </summary>
        List<string> itemsSlidePhoto = new List<string>();
        /// <summary>
        /// Photos taken during this visit only. SendObject adds them after any queued uploads, or
        /// appends them to the offline-added record's Uploads.
        /// </summary>
        private List<UploadModel> uploadsPhotos = new List<UploadModel>();
        /// <summary>
        /// Listens for location provider changes. It is registered in OnCreate and unregistered in
        /// OnDestroy.
        /// </summary>
        LocationReceiver receiver;
        PhotoRecyclerAdapter adapterPhoto;
        ArrayAdapter<string> adapterFencing;
        ArrayAdapter<string> adapterHardCoating;
        ArrayAdapter<string> adapterShedule;
        ArrayAdapter<string> adapterStatus;

        /// <summary>
        /// Non-null only when a negative id led to a queued add record. SendObject uses this to
        /// choose between updating that record and writing the issue and update-queue tables.
        /// </summary>
        AddIssue AddIssue;


        #region ViewsModel
        Android.Support.V7.Widget.Toolbar toolBar;
        LinearLayout uploadPhoto;
        LinearLayout layoutPhotos;
        LinearLayout layoutDate;
        FrameLayout loadingLayout;

        TextView txtId;
        EditText txtAdress;
        EditText txtLatitude;
        EditText txtLongtitude;
        EditText txtCountBlueConteiner;
        EditText txtCountGreyConteiner;
        EditText txtBunkerCount;

        TextView txtDate;

        MaterialSpinner spStatus;
        MaterialSpinner spHardCoating;
        MaterialSpinner spFencing;
        MaterialSpinner spSchedule;
        RecyclerView photoRecyclerView;
        #endregion

        /// <summary>
        /// Wires up the views and handlers first, because InitDataViews and the handlers use these
        /// fields. Loading starts last, with the id taken from the intent.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_editinspectorissue);

            toolBar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            toolBar.Title = "Редактирование";
            SetSupportActionBar(toolBar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_menu_white);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // Tapping the page background hides the soft keyboard.
            FindViewById<LinearLayout>(Resource.Id.EditInspectorIssue_Layout).Click += (s, e) =>
            {
                View view = (View)s;
                CloseKeyBoard(view);
            };

            photoRecyclerView = FindViewById<RecyclerView>(Resource.Id.Uploaded_Photo_Recycler);
            // Photos are laid out in a three-column grid.
            var layoutManager = new NonScrollGridLayoutManager(this, 3);
            photoRecyclerView.SetLayoutManager(layoutManager);
            // The adapter starts with no items. InitDataViews and AddToadapter fill it through
            // SetItems.
            adapterPhoto = new PhotoRecyclerAdapter(null);
            adapterPhoto.OnItemClick += AdapterPhoto_OnItemClick;
            photoRecyclerView.SetAdapter(adapterPhoto);

            layoutDate = FindViewById<LinearLayout>(Resource.Id.Date_Issue);
            layoutDate.Click += Change_Date_Click;

            layoutPhotos = FindViewById<LinearLayout>(Resource.Id.AddIssue_Layout_Photo);
            loadingLayout = FindViewById<FrameLayout>(Resource.Id.LoadingIndicator);
            // блокировка страницы
            loadingLayout.Click += (s, e) => { };

            uploadPhoto = FindViewById<LinearLayout>(Resource.Id.Upload_Photo);
            uploadPhoto.Click += Upload_Photo_Click;

            txtId = FindViewById<TextView>(Resource.Id.idIssue_Txt);
            txtAdress = FindViewById<EditText>(Resource.Id.Adress_Text_Edit);
            txtLatitude = FindViewById<EditText>(Resource.Id.Latitude_Text_Edit);
            txtLongtitude = FindViewById<EditText>(Resource.Id.Longitude_Text_Edit);
            txtDate = FindViewById<TextView>(Resource.Id.Date_Issue_Text);
            // The date box always holds dd.MM.yyyy text. Change_Date_Click and GetFormatDataServer
            // both split it on dots and expect three parts in day, month, year order.
            txtDate.Text = DateTime.Now.ToString("dd.MM.yyyy");
            txtBunkerCount = FindViewById<EditText>(Resource.Id.BunkerCount_Text_Edit);
            txtCountBlueConteiner = FindViewById<EditText>(Resource.Id.BlueConteiner_Text_Edit);
            txtCountGreyConteiner = FindViewById<EditText>(Resource.Id.GreyConteiner_Text_Edit);
            

            // Each count box gets a TextMask with the pattern "##".
            txtBunkerCount.AddTextChangedListener(new TextMask(txtBunkerCount, "##"));
            txtCountBlueConteiner.AddTextChangedListener(new TextMask(txtCountBlueConteiner, "##"));
            txtCountGreyConteiner.AddTextChangedListener(new TextMask(txtCountGreyConteiner, "##"));

            spStatus = FindViewById<MaterialSpinner>(Resource.Id.Issue_Status_Spiner);
            spHardCoating = FindViewById<MaterialSpinner>(Resource.Id.HardCoating_Spiner);
            spFencing = FindViewById<MaterialSpinner>(Resource.Id.Fencing_Spiner);
            spSchedule = FindViewById<MaterialSpinner>(Resource.Id.Schedule_Spiner);
          
            // Only the three yes/no spinners validate on selection. The status spinner has no
            // handler.
            spHardCoating.ItemSelected += MaterialSpinner_ItemSelected;
            spFencing.ItemSelected += MaterialSpinner_ItemSelected;
            spSchedule.ItemSelected += MaterialSpinner_ItemSelected;
           
            // Saving runs IsValideData first and calls SendObject only when every check passes.
            FindViewById<Button>(Resource.Id.UpdateIssue_Button).Click += EditIssue_Button_Click;
            receiver = new LocationReceiver();
            receiver.GpsEnabledChanged += Receiver_GpsEnabledChanged;
            // Any location provider change triggers Receiver_GpsEnabledChanged, which reads the
            // position again.
            RegisterReceiver(receiver, new IntentFilter("android.location.PROVIDERS_CHANGED"));

            // A missing extra gives id 0. A negative id takes the offline-added branch in
            // InitDataViews.
            var id = Intent.GetIntExtra("IntentItemId", 0);
            InitDataViews(id);
        }

        /// <summary>
        /// Unregisters the receiver that OnCreate registered, so each registration has a matching
        /// removal.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnregisterReceiver(receiver);
        }

        /// <summary>
        /// Declared async void, so every failure is handled inside. The catch closes the screen,
        /// and the finally block always hides the overlay and ends the init phase, even after an
        /// early return.
        /// </summary>
        async void InitDataViews(int id)
        {
            loadingLayout.Visibility = ViewStates.Visible;
            try
            {
                IsUpdateIssueOffline = false;
                // A null SettingDateUpdate leads to the server branch, which requires a
                // connection.
                if (SplashScreen.SettingDateUpdate == null)
                {
                    if (SplashScreen.IsInternet)
                    {
                        Issue = await SplashScreen.ApiClient.Issue.GetIssueByIdAsync(id);
                    }
                    else
                    {
                        // Without the record there is nothing to edit, so the screen closes.
                        this.OnBackPressed();
                        MainActivity.GetToast(this, "Нет интернет соединения. Подключитесь к стабильному интернет соединению и включите оффлайн режим");
                        return;
                    }
                }
                else if (id < 0)
                {
                    // The local issue row links through AddedId to the queued add record. A view
                    // model is rebuilt from that record's JSON, with its status fixed to id 5.
                    var issueDom = await SplashScreen.Database.Issue.GetByIdAsync(id);
                    AddIssue = await SplashScreen.Database.AddIssue.GetByIdAsync(issueDom.AddedId);
                    if (AddIssue != null)
                    {
                        var isssueAdd = JsonConvert.DeserializeObject<AddIssueModel>(AddIssue.Json);
                        var projetcs = await SplashScreen.Database.Project.GetListAsync(SplashScreen.User.Id);
                        // The project name is looked up among the current user's stored projects
                        // by the ProjectId in the queued JSON.
                        var project = projetcs.FirstOrDefault(e => e.Id == isssueAdd.AddIssue.ProjectId);
                        // Each upload's Path is used when present, otherwise its Token, for both
                        // the content and the thumbnail URL.
                        Issue = new IssueAttachmentsModel()
                        {
                            IssueAttachments = new IssueAttachments()
                            {
                                CustomFields = isssueAdd.AddIssue.CustomFields.Select(e => new CustomFieldItem() { Id = e.Id, Value = e.Value }).ToList(),
                                Subject = isssueAdd.AddIssue.Subject,
                                Progect = new ModelItem() { Name = project.Name },
                                Status = new ModelItem() { Name = "Проверен", Id = 5 },
                                Attachments = isssueAdd.AddIssue.Uploads.Select(e => new AttachmentModel()
                                {
                                    ContentUrl = String.IsNullOrEmpty(e.Path) ? e.Token : e.Path,
                                    ThumbnailUrl = String.IsNullOrEmpty(e.Path) ? e.Token : e.Path
                                }).ToList(),
                            }
                        };
                    }
                }
                else
                {
                    // Positive or zero ids read the stored issue JSON. Its attachment list is then
                    // replaced with an empty one, so only queued uploads can appear as photos
                    // below.
                    var issuesDom = await SplashScreen.Database.Issue.GetByIdAsync(id);
                    // SendObject sets IsUpdate to true when it saves, so reopening a record saved
                    // from this screen takes the pending-upload path below.
                    IsUpdateIssueOffline = issuesDom != null && issuesDom.IsUpdate;
                    if (issuesDom != null)
                    {
                        Issue = new IssueAttachmentsModel()
                        {
                            IssueAttachments = JsonConvert.DeserializeObject<IssueAttachments>(issuesDom.Json),
                        };
                        Issue.IssueAttachments.Attachments = new List<AttachmentModel>();
                    }
                }

                // Reached when no branch produced a record, for example when there is no local row
                // for the id.
                if (Issue == null)
                {
                    this.OnBackPressed();
                    MainActivity.GetToast(this, "Не удалось получить проект");
                    return;
                }

                // Positive ids show as a number, for example id 42 gives "№: 42". Zero and
                // negative ids show the "added" label.
                var txt = id > 0 ? "№: " + id : "Добавлен";
                txtId.Text = txt;
                txtAdress.Text = Issue.IssueAttachments.Subject;
                //статусы для инспекторов
                SetStatuses();
          
                // Custom field ids 21, 41 and 50 fill the blue container, grey container and
                // bunker count boxes. SendObject writes back to the same ids.
                txtCountBlueConteiner.Text = Convert.ToString(Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 21).Value);
                txtCountGreyConteiner.Text = Convert.ToString(Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 41).Value);
                txtBunkerCount.Text = Convert.ToString(Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 50).Value);

                adapterShedule = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, listYesNo);
                adapterShedule.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spSchedule.Adapter = adapterShedule;
                // Field 30 drives the schedule spinner, 25 the hard coating spinner and 26 the
                // fencing spinner, each through its value's index in listYesNo.
                spSchedule.SetSelection(listYesNo.IndexOf((string)Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 30).Value));

                adapterHardCoating = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, listYesNo);
                adapterHardCoating.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spHardCoating.Adapter = adapterHardCoating;
                spHardCoating.SetSelection(listYesNo.IndexOf((string)Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 25).Value));

                adapterFencing = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, listYesNo);
                adapterFencing.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spFencing.Adapter = adapterFencing;
                spFencing.SetSelection(listYesNo.IndexOf((string)Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 26).Value));

                // Existing attachment URLs go first, matching the order of Attachments.
                itemsSlidePhoto.AddRange(Issue.IssueAttachments.Attachments.Select(e => e.ContentUrl));
                // Queued uploads are appended to both lists in the same order, so indexes still
                // line up. Here the Token is preferred over the Path, the opposite of the
                // offline-added branch.
                if (IsUpdateIssueOffline)
                {
                    itemsSlidePhoto.AddRange(Issue.IssueAttachments.Uploads.Select(e => String.IsNullOrEmpty(e.Token) ? e.Path : e.Token));
                    Issue.IssueAttachments.Attachments.AddRange(Issue.IssueAttachments.Uploads.Select(e => new AttachmentModel()
                    {
                        ContentUrl = String.IsNullOrEmpty(e.Token) ? e.Path : e.Token,
                        ThumbnailUrl = String.IsNullOrEmpty(e.Token) ? e.Path : e.Token,
                    }));                  
                }

                // The photo section is hidden when there is nothing to show.
                layoutPhotos.Visibility = itemsSlidePhoto.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
                adapterPhoto.SetItems(Issue.IssueAttachments.Attachments);
                // Coordinates come from the device position, not from the stored record, so the
                // latitude and longitude boxes stay empty until a position is read.
                SetMyPosition();
            }
            catch
            {
                // A record that cannot be shown whole is not offered for editing.
                this.OnBackPressed();
                MainActivity.GetToast(this, "Не удалось получить проект");
                return;
            }
            finally
            {
                isInit = false;
                loadingLayout.Visibility = ViewStates.Gone;
            }
        }

        private void CloseKeyBoard(View view)
        {
            var imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
        }

        /// <summary>
        /// The early return fires only when both coordinate boxes are null. Any error from
        /// SetMyPosition is swallowed here.
        /// </summary>
        void Receiver_GpsEnabledChanged(object sender, EventArgs e)
        {
            if (txtLatitude == null && txtLongtitude == null)
                return;

            try
            {
                 SetMyPosition();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Outside the init phase, a new selection immediately sets or clears that spinner's error
        /// mark.
        /// </summary>
        private void MaterialSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            MaterialSpinner spinner = (MaterialSpinner)sender;
            //если инициализация страницы
            if (isInit)
                return;
            IsValideSpinnerData(spinner);
        }

        private void EditIssue_Button_Click(object sender, EventArgs e)
        {
            if (!IsValideData())
                return;

            SendObject();
        }

        /// <summary>
        /// All three spinners are checked up front so that each one gets its error mark, whichever
        /// check fails first. The text checks then run in order, and the first failure shows its
        /// toast and returns false. The spinner results are tested last.
        /// </summary>
        private bool IsValideData()
        {
            var isValideHard = IsValideSpinnerData(spHardCoating);
            var isValideFencing = IsValideSpinnerData(spFencing);
            var isValideSchedule = IsValideSpinnerData(spSchedule);

            if (!ValidateData.IsValideTxtOnInt(txtBunkerCount.Text))
            {
                MainActivity.GetToast(this, "Не валидное значение бункеров");
                return false;
            }

            if (!ValidateData.IsValideTxtOnInt(txtCountBlueConteiner.Text))
            {
                MainActivity.GetToast(this, "Не валидное значение синих контейнеров");
                return false;
            }

            if (!ValidateData.IsValideTxtOnInt(txtCountGreyConteiner.Text))
            {
                MainActivity.GetToast(this, "Не валидное значение серых контейнеров");
                return false;
            }

            // Trim(' ') removes spaces only, so an address made only of spaces counts as empty.
            var adress = txtAdress.Text.Trim(' ');
            if (String.IsNullOrEmpty(adress))
            {
                MainActivity.GetToast(this, "Адрес не должен быть пустым");
                return false;
            }

            // These boxes are filled only by SetMyPosition, so a failed position read blocks
            // saving.
            if (String.IsNullOrEmpty(txtLatitude.Text) || String.IsNullOrEmpty(txtLongtitude.Text))
            {
                MainActivity.GetToast(this, "Нет географических координат");
                return false;
            }

            if (!(isValideHard & isValideFencing & isValideSchedule))
            {
                MainActivity.GetToast(this, "Выберите корректные значения");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Changes Issue in place, saves it to one of two local stores, and enqueues a background
        /// service. On success it shows a toast and closes. On any exception it shows a failure
        /// toast and leaves the screen open with its edits.
        /// </summary>
        private async void SendObject()
        {
            var adress = txtAdress.Text.Trim(' ');
            loadingLayout.Visibility = ViewStates.Visible;
            try
            {
                // The date is turned from dd.MM.yyyy into yyyy-MM-dd and used for both UpdateOn
                // and DueDate.
                var dateStr = GetFormatDataServer(txtDate.Text);

                Issue.IssueAttachments.UpdateOn = dateStr;
                Issue.IssueAttachments.DueDate = dateStr;
                //update images
                if (uploadsPhotos.Count > 0 || IsUpdateIssueOffline)
                {
                    // New photos join those still queued from an earlier edit, which keep their
                    // tokens, so none of them is lost. Photos of an earlier edit that was already
                    // sent are no longer queued and are not sent again.
                    var queued = await SplashScreen.Database.UpdatedIssues.GetByIdAsync(Issue.IssueAttachments.Id);
                    // For example, two uploads still in the queue plus one new photo give three
                    // uploads. With no queue row, Uploads is just this visit's photos.
                    var pending = queued == null ? null : JsonConvert.DeserializeObject<IssueAttachmentsModel>(queued.Json).IssueAttachments.Uploads;
                    Issue.IssueAttachments.Uploads = pending == null ? uploadsPhotos : pending.Concat(uploadsPhotos).ToList();
                }
                //updateadress
                Issue.IssueAttachments.Subject = adress;
                // The status is found by display name. If no name matches, the status fields are
                // left as they were.
                var selectedStatus = userIssueStatuses.IssueUserStauses.FirstOrDefault(e => e.Name == spStatus.SelectedItem.ToString());
                if (selectedStatus != null)
                {
                    Issue.IssueAttachments.StatusId = selectedStatus.Id;
                    Issue.IssueAttachments.Status.Id = selectedStatus.Id;
                    Issue.IssueAttachments.Status.Name = selectedStatus.Name;
                }

                //update lat
                var latitude = Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 7);
                if (latitude != null)
                    latitude.Value = txtLatitude.Text.Replace(",", ".");
                var longtitude = Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 8);
                if (longtitude != null)
                    longtitude.Value = txtLongtitude.Text.Replace(",", ".");
                var hardCoating = Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 25);
                if (hardCoating != null)
                    hardCoating.Value = spHardCoating.SelectedItem.ToString();
                var schedule = Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 30);
                if (schedule != null)
                    schedule.Value = spSchedule.SelectedItem.ToString();
                var hardFencing = Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 26);
                if (hardFencing != null)
                    hardFencing.Value = spFencing.SelectedItem.ToString();

                // If parsing fails, TryParse leaves 0, so the stored value becomes "0".
                int.TryParse(txtCountBlueConteiner.Text, out int countBlueConteiner);
                var countBlueConteinerCustom = Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 21);
                if (countBlueConteinerCustom != null)
                    countBlueConteinerCustom.Value = countBlueConteiner.ToString();

                int.TryParse(txtCountGreyConteiner.Text, out int countGreyConteiner);
                var countGreyConteinerCustom = Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 41);
                if (countGreyConteinerCustom != null)
                    countGreyConteinerCustom.Value = countGreyConteiner.ToString();

                int.TryParse(txtBunkerCount.Text, out int countBunker);
                var countbunkerCustom = Issue.IssueAttachments.CustomFields.FirstOrDefault(e => e.Id == 50);
                if (countbunkerCustom != null)
                    countbunkerCustom.Value = countBunker.ToString();

                //если проект добавлен оффлайн
                if (AddIssue != null)
                {
                    // The stored JSON is read back so that other fields of the queued add survive.
                    // Only custom fields and subject are replaced, and this visit's photos are
                    // appended.
                    var isssueAdd = JsonConvert.DeserializeObject<AddIssueModel>(AddIssue.Json);
                    isssueAdd.AddIssue.CustomFields = Issue.IssueAttachments.CustomFields.Select(e => new AddCustomFieldItem() { Id = e.Id, Value = e.Value }).ToList();
                    isssueAdd.AddIssue.Subject = Issue.IssueAttachments.Subject;
                    isssueAdd.AddIssue.Uploads.AddRange(uploadsPhotos);

                    AddIssue.Json = JsonConvert.SerializeObject(isssueAdd);
                    // Resetting SendType to NotSend marks the record as unsent again before the
                    // send service is enqueued.
                    AddIssue.SendType = (int)SendType.NotSend;
                    await SplashScreen.Database.AddIssue.UpdateAsync(AddIssue);

                    var intent = new Intent(this, typeof(OneIssueSendService));
                    intent.PutExtra("IntentAddIssueId", AddIssue.Id);
                    intent.PutExtra("IntentIssueSubject", adress);
                    OneIssueSendService.EnqueueWork(this, intent);
                }
                else
                {
                    // Overwrites the local row with IsUpdate true and AddedId 0. The next
                    // InitDataViews for this id reads this JSON.
                    await SplashScreen.Database.Issue.InsertOrReplaceAsync(new Issue()
                    {
                        Id = Issue.IssueAttachments.Id,
                        UserId = SplashScreen.User.Id,
                        SubjectLower = Issue.IssueAttachments.Subject.ToLower(),
                        Json = JsonConvert.SerializeObject(Issue.IssueAttachments),
                        StatusId = Issue.IssueAttachments.StatusId,
                        AddedId = 0,
                        IsUpdate = true,
                        VisibleType = (int)VisibleType.Visible,
                    });
                    // The update queue holds the whole model. SendObject reads its Uploads back on
                    // the next save, and OneIssueUpdateService receives the issue id under the
                    // "IntentAddIssueId" key.
                    await SplashScreen.Database.UpdatedIssues.InsertOrReplaceAsync(new UpdateIssue()
                    {
                        Id = Issue.IssueAttachments.Id,
                        Json = JsonConvert.SerializeObject(Issue)
                    });

                    var intent = new Intent(this, typeof(OneIssueUpdateService));
                    intent.PutExtra("IntentAddIssueId", Issue.IssueAttachments.Id);
                    intent.PutExtra("IntentIssueSubject", adress);
                    OneIssueUpdateService.EnqueueWork(this, intent);
                }

                MainActivity.GetToast(this, "Изменения сохранны");
                this.OnBackPressed();
            }
            catch
            {
                MainActivity.GetToast(this, "Не удалось сохранить изменения");
                return;
            }
            finally
            {
                loadingLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Declared async void. It checks in this order: is geolocation available, is it enabled,
        /// can a position be read with a one second timeout. When geolocation is unavailable it
        /// asks for location permissions instead, and any exception ends in an error toast.
        /// </summary>
        async void SetMyPosition()
        {
            try
            {

                if (CrossGeolocator.Current.IsGeolocationAvailable)
                {
                    if (CrossGeolocator.Current.IsGeolocationEnabled)
                    {
                       
                        var position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(1));
                        if (position != null)
                        {
                            // The coordinate text follows the current culture, which is why
                            // SendObject replaces commas.
                            txtLatitude.Text = position.Latitude.ToString();
                            txtLongtitude.Text = position.Longitude.ToString();
                        }
                        else
                        {
                            MainActivity.GetToast(this, "Не удалось получить Ваше местоположение");
                        }
                    }
                    else
                    {
                        // Geolocation is present but switched off, so the user is sent to the GPS
                        // settings prompt.
                        MainActivity.ShowAlertGpsSetting(this);
                    }
                }
                else
                {
                    CheckPermissionLocation();
                }
            }
            catch
            {
                var textError = "Ошибка при получении координат пользователя";
                MainActivity.GetToast(this, textError);
            }
        }

        /// <summary>
        /// Requests coarse and fine location together. Results go to this activity's listener
        /// methods, and errors go to ErrorPermissionListener.
        /// </summary>
        private void CheckPermissionLocation()
        {
            Dexter.WithActivity(this)
                    .WithPermissions(
                    Android.Manifest.Permission.AccessCoarseLocation,
                    Android.Manifest.Permission.AccessFineLocation)
                    .WithListener(this)
                    .WithErrorListener(new ErrorPermissionListener())
                    .Check();
        }

        /// <summary>
        /// Splits on dots and reverses the parts, so "DD.MM.YYYY" becomes "YYYY-MM-DD". The input
        /// must have at least three dot-separated parts.
        /// </summary>
        public static string GetFormatDataServer(string text)
        {
            string[] strs = text.Split(".");
            var dateStr = strs[2] + "-" + strs[1] + "-" + strs[0];
            return dateStr;
        }

        /// <summary>
        /// Sets or clears the spinner's Error text to match the result. Any exception, such as no
        /// selected item, counts as invalid.
        /// </summary>
        public static bool IsValideSpinnerData(MaterialSpinner spinner)
        {
            try
            {
                var isValide = ValidateData.IsValideSpinnerData(spinner.SelectedItem.ToString());
                spinner.Error = isValide ? null : SelecetValueErrorMessage;

                return isValide;
            }
            catch
            {
                return false;
            }
        }

        #region UploadPhoto

        /// <summary>
        /// Starts the picker at the date in the box. The text holds a 1-based month but the picker
        /// expects a 0-based one, hence month - 1; OnDateSet adds 1 back.
        /// </summary>
        private void Change_Date_Click(object sender, EventArgs e)
        {
            var date = txtDate.Text;
            var words = date.Split('.');

            var day = Convert.ToInt32(words[0]);
            var month = Convert.ToInt32(words[1]);
            var year = Convert.ToInt32(words[2]);

            DatePickerDialog datePickerDialog = DatePickerDialog.NewInstance(this, year, month - 1, day);
            datePickerDialog.SetThemeDark(false);
            datePickerDialog.SetTitle("Дата");
            datePickerDialog.Show(FragmentManager, "DatePikerDialog");
        }

        /// <summary>
        /// The clicked attachment's position in Attachments is used as the start index in
        /// itemsSlidePhoto. This depends on both lists keeping the same order.
        /// </summary>
        private void AdapterPhoto_OnItemClick(object sender, AttachmentModel e)
        {
            var index = Issue.IssueAttachments.Attachments.IndexOf(e);
            Intent intent = new Intent(this, typeof(SlidePhotosActivity));
            intent.PutExtra("IntentItemIndex", index);
            intent.PutExtra("IntentSlidePhotos", itemsSlidePhoto.ToArray());
            StartActivity(intent);
        }

        #region UploadImage
        /// <summary>
        /// Passes permission results on to Plugin.Permissions.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// The camera must be present and able to take photos, otherwise the method does nothing.
        /// </summary>
        async void Upload_Photo_Click(object sender, EventArgs e)
        {
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                return;

            // The GUID makes the name unique, and its dashes become underscores.
            var fileName = "image_" + Guid.NewGuid().ToString().Replace("-", "_") + ".jpg";

            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Name = fileName });

            if (file == null)
            {
                MainActivity.GetToast(this, "Не удалось получить доступ к файлу");
                return;
            }
            // The photo is not uploaded here. It is only queued with its local path.
            AddToadapter(file.Path, fileName);
        }

        private void ShowAlerUploadPhoto(string filePath, string fileName)
        {
            loadingLayout.Visibility = ViewStates.Visible;
            Task.Run(() =>
            {
                var bitmap = BitmapHelper.LoadAndResizeBitmap(filePath, 750, 500);

                ImageView imageView = new ImageView(this);
                imageView.SetScaleType(ImageView.ScaleType.CenterCrop);
                imageView.LayoutParameters = new ViewGroup.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                imageView.SetImageBitmap(bitmap);

                Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this);
                alert.SetView(imageView);
                alert.SetNegativeButton("Отмена", (senderAlert, args) => { });
                alert.SetPositiveButton("Ок", async (senderAlert, args) =>
                {
                    loadingLayout.Visibility = ViewStates.Visible;

                    try
                    {
                        var OfflineSetting = await SplashScreen.Database.Setting.GetAsync("SettingOffline");
                        var dataUpdateSetting = await SplashScreen.Database.Setting.GetAsync("SettingDateUpdated");

                        if (OfflineSetting == null || OfflineSetting?.Value == false.ToString())
                        {
                            if (SplashScreen.IsInternet)
                            {

                                byte[] file;
                                using (var stream = new MemoryStream())
                                {
                                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                                    file = stream.ToArray();
                                }

                                var resultUpload = await SplashScreen.ApiClient.Upload.UploadFileAsync(file);
                                if (resultUpload.StatusCod == System.Net.HttpStatusCode.OK || resultUpload.StatusCod == System.Net.HttpStatusCode.Created)
                                {
                                    Issue.IssueAttachments.Attachments.Add(new AttachmentModel()
                                    {
                                        ThumbnailUrl = filePath,
                                        ContentUrl = filePath
                                    });

                                    itemsSlidePhoto.Clear();
                                    itemsSlidePhoto.AddRange(Issue.IssueAttachments.Attachments.Select(e => e.ContentUrl));

                                    layoutPhotos.Visibility = itemsSlidePhoto.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
                                    adapterPhoto.SetItems(Issue.IssueAttachments.Attachments);
                                    uploadsPhotos.Add(new UploadModel()
                                    {
                                        FileName = fileName,
                                        Token = resultUpload.Upload.Token,
                                        ContentType = "image/jpeg"
                                    });
                                }
                                else
                                {
                                    MainActivity.GetToast(this, "Нет интернет соединения. Подключитесь к стабильному интернет соединению и включите оффлайн режим");
                                }
                            }
                        }
                        if (OfflineSetting != null && OfflineSetting?.Value == true.ToString())
                        {
                            Issue.IssueAttachments.Attachments.Add(new AttachmentModel()
                            {
                                ThumbnailUrl = filePath,
                                ContentUrl = filePath
                            });

                            itemsSlidePhoto.Clear();
                            itemsSlidePhoto.AddRange(Issue.IssueAttachments.Attachments.Select(e => e.ContentUrl));

                            layoutPhotos.Visibility = itemsSlidePhoto.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
                            adapterPhoto.SetItems(Issue.IssueAttachments.Attachments);
                            uploadsPhotos.Add(new UploadModel()
                            {
                                FileName = fileName,
                                Path = filePath,
                                ContentType = "image/jpeg"
                            });
                        }
                    }
                    catch
                    {
                        return;
                    }
                    finally
                    {
                        loadingLayout.Visibility = ViewStates.Gone;
                    }
                });

                RunOnUiThread(() =>
                {
                    loadingLayout.Visibility = ViewStates.Gone;
                    Android.App.Dialog dialog = alert.Create();
                    dialog.Show();
                });
            });
        }

        #endregion

        /// <summary>
        /// Adds the local file as an attachment and rebuilds the slide list from Attachments so
        /// their indexes match. It then records an UploadModel with a Path but no Token, which
        /// SendObject attaches when saving.
        /// </summary>
        private void AddToadapter(string path, string fileName)
        {

            Issue.IssueAttachments.Attachments.Add(new AttachmentModel()
            {
                ThumbnailUrl = path,
                ContentUrl = path
            });

            itemsSlidePhoto.Clear();
            itemsSlidePhoto.AddRange(Issue.IssueAttachments.Attachments.Select(e => e.ContentUrl));

            layoutPhotos.Visibility = itemsSlidePhoto.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
            adapterPhoto.SetItems(Issue.IssueAttachments.Attachments);
            uploadsPhotos.Add(new UploadModel()
            {
                FileName = fileName,
                Path = path,
                ContentType = "image/jpeg"
            });
        }
        #endregion

        /// <summary>
        /// An issue with status id 1 may move to id 5. Any other status is offered only as itself.
        /// The spinner always starts on the current status.
        /// </summary>
        private void SetStatuses()
        {
            userIssueStatuses = new IssueUserStatusesModel() { IssueUserStauses = new List<IssueUserStatusModel>() };
            // For example, status 1 gives two entries, the current status and id 5. Status 5 gives
            // one entry.
            if (Issue.IssueAttachments.Status.Id == 1)
            {
                userIssueStatuses.IssueUserStauses.Add(new IssueUserStatusModel()
                {
                    Id = (int)Issue.IssueAttachments.Status.Id,
                    Name = Issue.IssueAttachments.Status.Name
                });
                userIssueStatuses.IssueUserStauses.Add(new IssueUserStatusModel() { Id = 5, Name = "Проверен" });
            }
            else
            {
                userIssueStatuses.IssueUserStauses.Add(new IssueUserStatusModel()
                {
                    Id = (int)Issue.IssueAttachments.Status.Id,
                    Name = Issue.IssueAttachments.Status.Name
                });
            }
            foreach (var status in userIssueStatuses.IssueUserStauses)
            {
                issueSatuses.Add(status.Name);
            }

            adapterStatus = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, issueSatuses);
            adapterStatus.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spStatus.Adapter = adapterStatus;
            spStatus.SetSelection(issueSatuses.IndexOf(Issue.IssueAttachments.Status.Name));
        }

        #region base
        /// <summary>
        /// The toolbar's home button acts like Back.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            { this.OnBackPressed(); return true; }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The picker returns a 0-based month, so 1 is added before formatting back to dd.MM.yyyy.
        /// </summary>
        public void OnDateSet(DatePickerDialog dialog, int year, int month, int day)
        {
            var date = new DateTime(year, month + 1, day).ToString("dd.MM.yyyy");
            txtDate.Text = date;
        }

        /// <summary>
        /// Continuing the request lets the system permission dialog appear after a rationale would
        /// be needed.
        /// </summary>
        public void OnPermissionRationaleShouldBeShown(IList<PermissionRequest> p0, IPermissionToken token)
        {
            token.ContinuePermissionRequest();
        }

        public void OnPermissionsChecked(MultiplePermissionsReport p0)
        {
        }
        #endregion
    }
}
