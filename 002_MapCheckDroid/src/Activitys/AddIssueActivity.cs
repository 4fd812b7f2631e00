/*
 * Drives a form for recording a container site. The user takes photos, fills in counts and yes/no
 * spinners, and drags the map camera over the site while the device reports its own location.
 * OnCreate wires the views and starts InitDataViews, which fills the spinners from the server or
 * the local database. When OnMapReady sets Map, its setter turns on location tracking and centres
 * the camera. Camera moves set ConteinerPosition, location updates set UserPosition, and
 * ChangePosition checks them against a 150 m limit and reverse-geocodes the site into adressModel.
 * On submit, IsValideData checks the form, then SendObject stores the issue locally as custom
 * fields and hands its row id to OneIssueSendService.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Karumi.Dexter;
using Com.Karumi.Dexter.Listener.Multi;
using FR.Ganfra.Materialspinner;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Core.Framework.DomainModel;
using MapCheck.Core.Framework.Helpers;
using MapCheck.Droid.Adapters;
using MapCheck.Droid.Framework.Helpers;
using MapCheck.Droid.Listeners;
using MapCheck.Droid.Services;
using MapCheck.Droid.Views;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Essentials;
using Location = Xamarin.Essentials.Location;
using AddIssue = MapCheck.Core.Framework.Api.Models.AddIssue;
using AddIssue_DB = MapCheck.Core.Framework.DomainModel.AddIssue;
using Issue = MapCheck.Core.Framework.DomainModel.Issue;

namespace MapCheck.Droid.Activitys
{
    /// <summary>
    /// Orientation and keyboard changes are declared as handled, so Android does not recreate the
    /// activity for them and the form state held in fields survives.
    /// </summary>
    [Activity(Label = "AddIssueActivity", Theme = "@style/Theme.DesignDemo", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddIssueActivity : AppCompatActivity, IMultiplePermissionsListener, IOnMapReadyCallback
    {
        #region Variables
        /// <summary>
        /// Compared with GetDistance results, which are in kilometres, so the limit is 150 m. A
        /// user 0.2 km from the camera target is too far; one 0.1 km away passes.
        /// </summary>
        private const double MaxDistance = 0.15f;
        /// <summary>
        /// Stays true until InitDataViews finishes. While true, MaterialSpinner_ItemSelected
        /// ignores selections, so the SetSelection(0) calls made during setup do not trigger
        /// validation.
        /// </summary>
        private bool isInit = true;

        /// <summary>
        /// First entry of listYesNo, so each yes/no spinner starts on this placeholder after
        /// SetSelection(0).
        /// </summary>
        const string NotVariables = "Не выбрано";
        const string SelecetValueErrorMessage = "Значение не может быть 'Не выбрано'";
        readonly List<string> listYesNo = new List<string> { NotVariables, "Да", "Нет" };
        List<string> listGoMr = new List<string>();

        /// <summary>
        /// The request being built, with fixed priority, tracker and status ids.
        /// SetDataCustomFields fills CustomFields and AddToAdapter appends to Attachments.
        /// SendObject serializes the whole object, so it persists across repeated submit attempts.
        /// </summary>
        AddIssueModel Issue = new AddIssueModel
        {
            AddIssue = new AddModel
            {
                PriorityId = 2,
                TrackerId = 1,
                StatusId = 7,
                CustomFields = new List<AddCustomFieldItem>(),

            },
            Attachments = new List<AttachmentModel>()
        };

        /// <summary>
        /// Starts with an empty list so the offline branch of InitDataViews can Add to it. The
        /// server branch replaces the whole object.
        /// </summary>
        IssueProjectsModel issueProjects = new IssueProjectsModel { Progects = new List<ProjectModel>() };

        /// <summary>
        /// Mirrors the ContentUrl of each Attachments entry in the same order and is handed to
        /// SlidePhotosActivity. uploadsPhotos becomes Uploads and must be non-empty for
        /// IsValideData to pass.
        /// </summary>
        List<string> itemsSlidePhoto = new List<string>();
        List<UploadModel> uploadsPhotos = new List<UploadModel>();
        PhotoRecyclerAdapter adapterPhoto;

        ArrayAdapter<string> adapterFencing;
        ArrayAdapter<string> adapterHardCoating;
        ArrayAdapter<string> adapterShedule;
        ArrayAdapter<string> adapterGoMr;

        /// <summary>
        /// UserPosition is the device location and ConteinerPosition is the map camera target.
        /// SetMyPositionOnMap sets both to the same point, which gives a distance of 0.
        /// </summary>
        Android.Gms.Maps.Model.LatLng UserPosition;
        Android.Gms.Maps.Model.LatLng ConteinerPosition;
        /// <summary>
        /// Location accuracy in metres from Xamarin.Essentials. It is null when the platform gives
        /// none.
        /// </summary>
        double? Accuracy;
        /// <summary>
        /// The geocoder candidate nearest to the last decoded point. It stays null until
        /// DecodeAdress succeeds, and then SendObject leaves fields 57–60 unset.
        /// </summary>
        AdressModel adressModel;

        /// <summary>
        /// IsMoveCamera is true while FocusCamera's animation runs, so Map_CameraChange does not
        /// treat a programmatic move as the user placing the site. Map_CameraIdle clears it.
        /// </summary>
        double Distance;
        bool IsMoveCamera;
        /// <summary>
        /// Stays true until SetMyPositionOnMap gets its first answer. Until then Map_CameraChange
        /// ignores a camera target of exactly 0,0.
        /// </summary>
        bool IsInitCoordinate = true;
        #endregion

        #region Views
        Android.Support.V7.Widget.Toolbar toolBar;
        LinearLayout uploadPhoto;
        LinearLayout layoutPhotos;
        FrameLayout loadingLayout;

        EditText txtAdress;
        EditText txtCountBlueConteiner;
        EditText txtCountGreyConteiner;
        EditText txtBunkerCount;

        MaterialSpinner spGoMr;
        MaterialSpinner spHardCoating;
        MaterialSpinner spFencing;
        MaterialSpinner spSchedule;

        RecyclerView photoRecyclerView;
        #endregion

        Android.Gms.Maps.GoogleMap map;
        /// <summary>
        /// Assigning Map runs InitializeUiSettingsOnMap, so the assignment in OnMapReady is what
        /// starts location tracking and the first centring.
        /// </summary>
        Android.Gms.Maps.GoogleMap Map
        {
            get { return map; }
            set
            {
                map = value;
                InitializeUiSettingsOnMap();
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.add_app);

            toolBar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolBar);
            toolBar.Title = "Добавить площадку";
            SetSupportActionBar(toolBar);

            // Only one of the two panels stays visible. Online hides layoutLoading and shows the
            // form. Offline hides layoutApp, and DecodeAdress then does nothing.
            if (SplashScreen.IsInternet)
            {
                FindViewById<LinearLayout>(Resource.Id.layoutLoading).Visibility = ViewStates.Gone;
            }
            else
            {
                FindViewById<RelativeLayout>(Resource.Id.layoutApp).Visibility = ViewStates.Gone;
            }

            FindViewById<LinearLayout>(Resource.Id.layoutLoading).Click += (s, e) =>
            {
                var view = (View)s;
                CloseKeyBoard(view);
            };

            // Both buttons share AddIssueActivity_Click, which does not read Tag.
            FindViewById<Button>(Resource.Id.btnNo).Tag = 1;
            FindViewById<Button>(Resource.Id.btnYes).Click += AddIssueActivity_Click;

            FindViewById<Button>(Resource.Id.btnNo).Tag = 2;
            FindViewById<Button>(Resource.Id.btnNo).Click += AddIssueActivity_Click;

            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_black_24dp);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            photoRecyclerView = FindViewById<RecyclerView>(Resource.Id.PhotoRecyclerView);
            NonScrollGridLayoutManager l = new NonScrollGridLayoutManager(this, 3);
            photoRecyclerView.SetLayoutManager(l);
            adapterPhoto = new PhotoRecyclerAdapter(null);
            adapterPhoto.OnItemClick += AdapterPhoto_OnItemClick;
            photoRecyclerView.SetAdapter(adapterPhoto);

            layoutPhotos = FindViewById<LinearLayout>(Resource.Id.layoutPhotos);
            loadingLayout = FindViewById<FrameLayout>(Resource.Id.loadingLayout);
            // An empty handler makes the overlay clickable, so it takes taps and the form beneath
            // cannot be used while loading or sending.
            loadingLayout.Click += (s, e) => { };

            uploadPhoto = FindViewById<LinearLayout>(Resource.Id.uploadPhoto);
            uploadPhoto.Click += UploadPhoto_Click;

            txtAdress = FindViewById<EditText>(Resource.Id.txtAdress);
            txtBunkerCount = FindViewById<EditText>(Resource.Id.txtCountBunker);
            txtCountBlueConteiner = FindViewById<EditText>(Resource.Id.txtCountBlueConteiner);
            txtCountGreyConteiner = FindViewById<EditText>(Resource.Id.txtCountGreyConteiner);

            txtBunkerCount.AddTextChangedListener(new TextMask(txtBunkerCount, "##"));
            txtCountBlueConteiner.AddTextChangedListener(new TextMask(txtCountBlueConteiner, "##"));
            txtCountGreyConteiner.AddTextChangedListener(new TextMask(txtCountGreyConteiner, "##"));

            spGoMr = FindViewById<MaterialSpinner>(Resource.Id.spGoMr);
            spHardCoating = FindViewById<MaterialSpinner>(Resource.Id.spHardCoating);
            spFencing = FindViewById<MaterialSpinner>(Resource.Id.spFencing);
            spSchedule = FindViewById<MaterialSpinner>(Resource.Id.spSchedule);

            // spGoMr gets no ItemSelected handler, so it is only checked on submit by
            // IsValideData.
            spHardCoating.ItemSelected += MaterialSpinner_ItemSelected;
            spFencing.ItemSelected += MaterialSpinner_ItemSelected;
            spSchedule.ItemSelected += MaterialSpinner_ItemSelected;

            FindViewById<Button>(Resource.Id.btn_Add).Click += Btn_Add_Click;

            // Until OnMapReady sets Map, SetMyPositionOnMap and FocusCamera return early and the
            // camera handlers are not attached.
            GoogleMapHelpers.AddMapFragmentToLayout(this, Resource.Id.layoutMapContent, "map_frag");

            InitDataViews();
        }

        private void AddIssueActivity_Click(object sender, EventArgs e)
        {
            try
            {
                // This throws while either position is still null; then the user cannot go on
                // until both are known.
                Distance = GetDistance(new Location(UserPosition.Latitude, UserPosition.Longitude), new Location(ConteinerPosition.Latitude, ConteinerPosition.Longitude));
                // For example, a distance of 0.2 km shows the dialog and the panels stay as they
                // are.
                if (Distance >= MaxDistance)
                {
                    GetBottomSheetMessageDialog("Подойдите ближе к контейнерной площадке");
                    return;
                }
            }
            catch
            {
                MainActivity.GetToast(this, "Не удалось получить Ваше местоположение");
                return;
            }
            // Reached only when both positions are known and within 150 m. The panels then swap
            // the other way round from the online setup in OnCreate.
            FindViewById<LinearLayout>(Resource.Id.layoutLoading).Visibility = ViewStates.Visible;
            FindViewById<RelativeLayout>(Resource.Id.layoutApp).Visibility = ViewStates.Gone;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Retries positioning only when the map is ready and no position was ever obtained,
            // for example after the first attempt found geolocation switched off.
            if (Map != null && UserPosition == null && ConteinerPosition == null)
            {
                SetMyPositionOnMap();
            }
        }

        /// <summary>
        /// первоначальная заполнение данных с сервера или локальной базы
        /// </summary>
        async void InitDataViews()
        {
            // The overlay blocks input until the finally block hides it, whether loading succeeded
            // or failed.
            loadingLayout.Visibility = ViewStates.Visible;
            try
            {
                // A null settings date selects the server, fetching at most the first 50 projects
                // and only when online. Otherwise the projects stored for the current user are
                // read from their JSON, and rows with empty Json are skipped.
                if (SplashScreen.SettingDateUpdate == null)
                {
                    if (SplashScreen.IsInternet)
                    {
                        issueProjects = await SplashScreen.ApiClient.Project.GetProgectsAsync(offset: 0, limit: 50);
                    }
                    else
                    {
                        MainActivity.GetToast(this, "Нет интернет соединения. Подключитесь к стабильному интернет соединению и включите оффлайн режим");
                    }

                }
                else
                {
                    var result = await SplashScreen.Database.Project.GetListAsync(SplashScreen.User.Id);
                    foreach (var project in result)
                    {
                        if (!string.IsNullOrEmpty(project.Json))
                            issueProjects.Progects.Add(JsonConvert.DeserializeObject<ProjectModel>(project.Json));
                    }
                }

                // The project list is empty when the app is online with no stored settings date
                // and no internet, or missing when the server's reply failed. In that case spGoMr
                // gets no adapter and keeps whatever the layout gives it.
                if (issueProjects?.Progects?.Count > 0)
                {
                    foreach (var item in issueProjects.Progects)
                    {
                        // Only projects that define custom field 18 appear in spGoMr.
                        if (item.CustomFields?.FirstOrDefault(e => e.Id == 18) != null)
                        {
                            listGoMr.Add(item.Name);
                        }
                    }

                    adapterGoMr = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, listGoMr);
                    adapterGoMr.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    spGoMr.Adapter = adapterGoMr;
                    spGoMr.SetSelection(0);
                }

                // The three yes/no spinners are filled even when no projects were loaded, as long
                // as nothing above threw.
                adapterShedule = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, listYesNo);
                adapterShedule.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spSchedule.Adapter = adapterShedule;
                spSchedule.SetSelection(0);

                adapterHardCoating = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, listYesNo);
                adapterHardCoating.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spHardCoating.Adapter = adapterHardCoating;
                spHardCoating.SetSelection(0);

                adapterFencing = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, listYesNo);
                adapterFencing.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spFencing.Adapter = adapterFencing;
                spFencing.SetSelection(0);

                layoutPhotos.Visibility = ViewStates.Gone;
                adapterPhoto.SetItems(null);


            }
            catch
            {
                // Any exception above skips the remaining spinner setup. The finally block still
                // clears isInit and hides the overlay.
                return;
            }
            finally
            {
                isInit = false;
                loadingLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Закрыть клавиатуру
        /// </summary>
        void CloseKeyBoard(View view)
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
        }

        /// <summary>
        /// Проверить разрешения локации
        /// </summary>
        void CheckPermissionLocation()
        {
            // Asks for coarse and fine location through Dexter, with this activity as listener.
            // OnPermissionsChecked does nothing, so a grant does not re-run positioning by itself;
            // OnResume can.
            Dexter.WithActivity(this)
                  .WithPermissions(
                    Android.Manifest.Permission.AccessCoarseLocation,
                    Android.Manifest.Permission.AccessFineLocation
                    )
                    .WithListener(this)
                    .WithErrorListener(new ErrorPermissionListener())
                    .Check();
        }

        /// <summary>
        /// Валидация данных
        /// </summary>
        /// <returns></returns>
        bool IsValideData()
        {
            // All four spinner checks run before anything else, but their result is reported only
            // after every text, address, coordinate and photo check has passed.
            bool isValideSpGoMr = EditInspectorIssueActivity.IsValideSpinnerData(spGoMr);
            bool isValideSpHardCoating = EditInspectorIssueActivity.IsValideSpinnerData(spHardCoating);
            bool isValideSpFencing = EditInspectorIssueActivity.IsValideSpinnerData(spFencing);
            bool isValideSpSchedule = EditInspectorIssueActivity.IsValideSpinnerData(spSchedule);

            // Checks stop at the first failure, so the user sees one toast at a time, in the order
            // bunkers, blue, grey, address, coordinates, photos, spinners.
            if (!ValidateData.IsValideTxtOnInt(txtBunkerCount.Text))
            {
                MainActivity.GetToast(this, "Невалидное значение бункеров");
                return false;
            }

            if (!ValidateData.IsValideTxtOnInt(txtCountBlueConteiner.Text))
            {
                MainActivity.GetToast(this, "Невалидное значение синих контейнеров");
                return false;
            }

            if (!ValidateData.IsValideTxtOnInt(txtCountGreyConteiner.Text))
            {
                MainActivity.GetToast(this, "Невалидное значение серых контейнеров");
                return false;
            }

            // Trim(' ') strips only spaces, so an address made only of tabs or line breaks is not
            // treated as empty.
            string adress = txtAdress.Text.Trim(' ');
            if (string.IsNullOrEmpty(adress))
            {
                MainActivity.GetToast(this, "Адрес не должен быть пустым");
                return false;
            }

            // Both positions come from location fixes and the camera. Without them SendObject
            // would throw while reading their coordinates.
            if (UserPosition == null || ConteinerPosition == null)
            {
                MainActivity.GetToast(this, "Нет географических координат");
                return false;
            }

            if (uploadsPhotos.Count == 0)
            {
                MainActivity.GetToast(this, "Просьба прикрепить фотографию");
                return false;
            }

            if (!(isValideSpGoMr && isValideSpHardCoating && isValideSpFencing && isValideSpSchedule))
            {
                MainActivity.GetToast(this, "Выберите корректные значения");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Отправка данных на сервер
        /// </summary>
        async void SendObject()
        {
            string adress = txtAdress.Text.Trim(' ');

            loadingLayout.Visibility = ViewStates.Visible;
            try
            {
                // Today's date in dd.MM.yyyy is converted by GetFormatDataServer and used as both
                // start and due date.
                string date = EditInspectorIssueActivity.GetFormatDataServer(DateTime.Now.ToString("dd.MM.yyyy"));
                Issue.AddIssue.DueDate = date;
                Issue.AddIssue.StartDate = date;
                Issue.AddIssue.Uploads = uploadsPhotos;
                Issue.AddIssue.Subject = adress;

                // The project is matched by the displayed name. With duplicate names the first
                // wins. With no match ProjectId keeps its previous value.
                var selectedIsuseProject = issueProjects.Progects.FirstOrDefault(e => e.Name == spGoMr.SelectedItem.ToString());
                if (selectedIsuseProject != null)
                {
                    Issue.AddIssue.ProjectId = selectedIsuseProject.Id;
                }

                if (adressModel != null)
                {
                    // Field 57 takes the city, or the locality when the city is empty.
                    string cityOrLocality = string.IsNullOrEmpty(adressModel.Data.City) ? adressModel.Data.Locality : adressModel.Data.City;
                    SetDataCustomFields(cityOrLocality, 57);
                    SetDataCustomFields(adressModel.Data.Street, 58);
                    SetDataCustomFields(adressModel.Data.FiasId, 59);
                    SetDataCustomFields(adressModel.Data.Area, 60);
                }

                // Coordinates use the current culture's ToString, and any comma is replaced by a
                // dot, so 54,7 in a comma-decimal culture becomes 54.7.
                SetDataCustomFields(ConteinerPosition.Latitude.ToString().Replace(",", "."), (int)Core.Framework.Enums.CustomFields.Lat);
                SetDataCustomFields(ConteinerPosition.Longitude.ToString().Replace(",", "."), (int)Core.Framework.Enums.CustomFields.Lon);
                // Field 61 receives the same text as the accuracy label, or the undefined text
                // when Accuracy is null.
                SetDataCustomFields(GetFormatAccuracy(Accuracy), 61);

                SetDataCustomFields(UserPosition.Latitude.ToString().Replace(",", "."), 7);
                SetDataCustomFields(UserPosition.Longitude.ToString().Replace(",", "."), 8);

                // The spinners' displayed text is stored as the field value.
                SetDataCustomFields(spHardCoating.SelectedItem.ToString(), 25);

                SetDataCustomFields(spSchedule.SelectedItem.ToString(), 30);

                SetDataCustomFields(spFencing.SelectedItem.ToString(), 26);

                // A failed parse yields 0. IsValideData has already checked these texts.
                int.TryParse(txtCountBlueConteiner.Text, out int countBlueConteiner);
                SetDataCustomFields(countBlueConteiner, 21);

                int.TryParse(txtCountGreyConteiner.Text, out int countGreyConteiner);
                SetDataCustomFields(countGreyConteiner, 41);

                int.TryParse(txtBunkerCount.Text, out int countBunker);
                SetDataCustomFields(countBunker, 50);


                // The nested object shares the same CustomFields list instance, so both carry
                // identical fields when serialized.
                Issue.AddIssue.Issue = new AddIssue
                {
                    CustomFields = Issue.AddIssue.CustomFields,
                };

                // The issue is saved as not sent. The returned row id links the visible copy below
                // and the background send job.
                int addedId = await SplashScreen.Database.AddIssue.InsertAsync(new AddIssue_DB { Json = JsonConvert.SerializeObject(Issue), SendType = (int)SendType.NotSend });

                // A display copy for the local issue list, so the new site appears under the
                // chosen project with a fixed status name before the server has it.
                string visibleIssueJson = JsonConvert.SerializeObject(new IssueModel
                {
                    CustomFields = Issue.AddIssue.CustomFields.Select(e => new CustomFieldItem { Id = e.Id, Value = e.Value }).ToList(),
                    Subject = Issue.AddIssue.Subject,
                    Progect = new ModelItem { Name = spGoMr.SelectedItem.ToString() },
                    Status = new ModelItem { Name = "Проверен" }
                });

                int lasIssueId = await SplashScreen.Database.Issue.GetLastIdAsync();

                // The visible row keeps AddedId so it can be matched to the pending AddIssue row,
                // and SubjectLower holds the lower-cased address.
                await SplashScreen.Database.Issue.InsertOrReplaceAsync(new Issue
                {
                    Id = lasIssueId,
                    UserId = SplashScreen.User.Id,
                    SubjectLower = Issue.AddIssue.Subject.ToLower(),
                    Json = visibleIssueJson,
                    AddedId = addedId,
                    StatusId = Issue.AddIssue.StatusId,
                    VisibleType = (int)VisibleType.Visible
                });


                // The service receives only the local row id and the subject. It reads the full
                // payload from the database.
                Intent ontent = new Intent(this, typeof(OneIssueSendService));
                ontent.PutExtra("IntentAddIssueId", addedId);
                ontent.PutExtra("IntentIssueSubject", adress);
                OneIssueSendService.EnqueueWork(this, ontent);

                // Leaves the screen only after the local save and the enqueue both succeed. On an
                // exception the user stays on the form and is told.
                OnBackPressed();
            }
            catch (Exception)
            {
                MainActivity.GetToast(this, "Не удалось сохранить изменения");
            }
            finally
            {
                loadingLayout.Visibility = ViewStates.Gone;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // The toolbar's up arrow behaves like the back button.
            if (id == Android.Resource.Id.Home)
            {
                this.OnBackPressed();
                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }

        public void OnPermissionRationaleShouldBeShown(IList<Com.Karumi.Dexter.Listener.PermissionRequest> p0, IPermissionToken token)
        {
            token.ContinuePermissionRequest();
        }

        public void OnPermissionsChecked(MultiplePermissionsReport p0)
        {

        }

        async void UploadPhoto_Click(object sender, EventArgs e)
        {
            // The media plugin must be initialised before its camera checks. Without a camera the
            // tap is ignored silently.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                return;
            }

            // A GUID with its dashes replaced by underscores gives each photo a unique file name.
            string fileName = $"image_{Guid.NewGuid().ToString().Replace("-", "_")}.jpg";
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Name = fileName,
            });

            // Plugin.Media returns null when the capture is cancelled.
            if (file == null)
            {
                MainActivity.GetToast(this, "Не удалось получить доступ к файлу");
                return;
            }



            AddToAdapter(file.Path, fileName);
        }

        /// <summary>
        /// Keeps three collections in step: uploadsPhotos for sending, Attachments for the grid,
        /// and itemsSlidePhoto rebuilt from Attachments. The rebuild keeps each index in the grid
        /// equal to its index in the slideshow.
        /// </summary>
        void AddToAdapter(string path, string fileName)
        {
            uploadsPhotos.Add(new UploadModel
            {
                FileName = fileName,
                Path = path,
                ContentType = "image/jpeg"
            });

            Issue.Attachments.Add(new AttachmentModel
            {
                ThumbnailUrl = path,
                ContentUrl = path,
            });

            itemsSlidePhoto.Clear();
            itemsSlidePhoto.AddRange(Issue.Attachments.Select(e => e.ContentUrl));
            adapterPhoto.SetItems(Issue.Attachments);

            layoutPhotos.Visibility = ViewStates.Visible;
        }

        void Btn_Add_Click(object sender, EventArgs e)
        {
            if (!IsValideData())
                return;

            SendObject();
        }

        /// <summary>
        /// Inserts or replaces by id. Calling it twice with id 21 leaves one entry holding the
        /// second value, so a retried SendObject does not duplicate fields.
        /// </summary>
        void SetDataCustomFields(object data, int id)
        {
            var resultCustomField = Issue.AddIssue.CustomFields.FirstOrDefault(e => e.Id == id);
            if (resultCustomField == null)
            {
                Issue.AddIssue.CustomFields.Add(new AddCustomFieldItem
                {
                    Id = id,
                    Value = data
                });
            }
            else
            {
                resultCustomField.Value = data;
            }
        }

        void MaterialSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            MaterialSpinner spinner = (MaterialSpinner)sender;
            if (isInit)
            {
                return;
            }

            // After setup, each selection re-runs the shared spinner check, so the feedback is
            // updated as soon as the user picks a value.
            EditInspectorIssueActivity.IsValideSpinnerData(spinner);
        }

        private void AdapterPhoto_OnItemClick(object sender, AttachmentModel e)
        {
            // Attachments and itemsSlidePhoto have the same order, so this index opens the
            // slideshow on the tapped photo.
            int indexItem = Issue.Attachments.IndexOf(e);

            Intent intent = new Intent(this, typeof(SlidePhotosActivity));
            intent.PutExtra("IntentItemIndex", indexItem);
            intent.PutExtra("IntentSlidePhotos", itemsSlidePhoto.ToArray());
            StartActivity(intent);
        }

        /// <summary>
        /// Инициализация карты
        /// </summary>
        void InitializeUiSettingsOnMap()
        {
            try
            {
                Map.UiSettings.MyLocationButtonEnabled = true;
                // Enabling the my-location layer needs location permission. If it throws, the
                // remaining setup is skipped and a toast is shown.
                Map.MyLocationEnabled = true;
                Map.UiSettings.CompassEnabled = false;
                Map.UiSettings.RotateGesturesEnabled = false;
                // Zoom cannot go below 15, and FocusCamera later zooms to 18.
                Map.SetMinZoomPreference(15f);
                Map.MapType = GoogleMap.MapTypeNormal;
                Map.CameraChange += Map_CameraChange;
                Map.CameraIdle += Map_CameraIdle;
                CrossGeolocator.Current.PositionChanged += Current_PositionChanged;
                // Updates come every 5 s or 10 m of movement, with the heading included. The
                // returned task is not awaited.
                CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(5), 10, true, new ListenerSettings());
                // Centres on the device once at start. Later position events only update
                // UserPosition and do not move the camera.
                SetMyPositionOnMap();
            }
            catch
            {
                var message = "Ошибка при иницыализации карты";
                MainActivity.GetToast(this, message);
            }
        }

        private async void Current_PositionChanged(object sender, PositionEventArgs e)
        {
            try
            {
                // The event's own position is not used. A fresh medium-accuracy fix with a
                // one-second timeout is requested instead, and a null or timed-out result is
                // caught and dropped silently.
                Location location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(1)));
                var potin = new LatLng(location.Latitude, location.Longitude);
                // A fix identical to the current one changes nothing, so no dialog or geocoding
                // runs.
                if (UserPosition != null && UserPosition.Latitude == potin.Latitude && UserPosition.Longitude == potin.Longitude)
                    return;

                UserPosition = potin;
                Accuracy = location.Accuracy;
                ValideAccuracy(Accuracy);
                string formatAccuracy = GetFormatAccuracy(Accuracy);
                FindViewById<TextView>(Resource.Id.labelAccuracy).Text = $"Погрешность: {formatAccuracy}м";

                // With false, no distance dialog is shown on a location update. Only the icon and
                // the address are refreshed.
                ChangePosition(false);
            }
            catch { }
        }

        void ValideAccuracy(double? accuracy)
        {
            try
            {
                if (accuracy.HasValue)
                {

                    // Above 50 m the dialog is shown on every update or positioning that reports
                    // it. For example, an accuracy of 72 m shows it, and 50 m does not.
                    if (accuracy.Value > 50)
                    {
                        GetBottomSheetMessageDialog(@"Погрешность Вашего местоположения превышает допустимый лимит. Пожалуйста дождитесь уточнения местоположения устройством или обратитесь в службу  поддержки по адресу support@waste-service.example");
                        return;
                    }
                }
                else
                {
                    GetBottomSheetMessageDialog("Внимание погрешность координат не определена");
                }
            }
            catch { }
        }

        private void Map_CameraIdle(object sender, System.EventArgs e)
        {
            IsMoveCamera = false;
        }

        void Map_CameraChange(object sender, GoogleMap.CameraChangeEventArgs e)
        {
            // With no fix yet, a target of exactly 0,0 is the map's starting view and not a site
            // the user chose.
            if (IsInitCoordinate && e.Position.Target.Latitude == 0 && e.Position.Target.Longitude == 0)
                return;

            // Skips programmatic camera moves and any move made before the device position is
            // known, because ChangePosition needs both points.
            if (IsMoveCamera || UserPosition == null)
                return;

            // The camera target becomes the site position, so the user marks the site by panning
            // the map.
            ConteinerPosition = new LatLng(e.Position.Target.Latitude, e.Position.Target.Longitude);
            ChangePosition();
        }

        void ChangePosition(bool isShowDialog = true)
        {
            try
            {
                Distance = GetDistance(new Location(UserPosition.Latitude, UserPosition.Longitude), new Location(ConteinerPosition.Latitude, ConteinerPosition.Longitude));
                // The icon changes at the same 150 m limit used on submit.
                FindViewById<ImageView>(Resource.Id.imgLocation).SetImageResource(Distance >= MaxDistance ? Resource.Drawable.ic_add_location_black_24dp : Resource.Drawable.ic_round_add_location_24px);
                // The address is decoded for every new site position, whether or not it is within
                // range.
                DecodeAdress(ConteinerPosition.Latitude, ConteinerPosition.Longitude);
                if (isShowDialog && Distance >= MaxDistance)
                {
                    GetBottomSheetMessageDialog("Подойдите ближе к контейнерной площадке");
                    return;
                }
            }
            catch
            {

            }
        }

        void GetBottomSheetMessageDialog(string message)
        {
            try
            {
                // Each call builds a new dialog, so repeated warnings can stack. Both the button
                // and dismissal close it.
                BottomSheetDialog bottomSheetDialog = new BottomSheetDialog(this, Resource.Style.StandartBottomSheetDialog);
                View view = LayoutInflater.Inflate(Resource.Layout.custom_message_info, null);
                view.FindViewById<TextView>(Resource.Id.msgLabel).Text = message;
                view.FindViewById<Button>(Resource.Id.btnCancel).Click += (s, e) =>
                {
                    bottomSheetDialog.Dismiss();
                };
                bottomSheetDialog.SetContentView(view);
                bottomSheetDialog.Show();
                bottomSheetDialog.DismissEvent += (s, e) =>
                {
                    bottomSheetDialog.Dismiss();
                };
            }
            catch { }
        }

        double GetDistance(Location oldLocation, Location newLocation)
        {
            try
            {
                // Returns kilometres. On failure it returns 0, which is below MaxDistance and so
                // counts as close enough.
                double distance = Location.CalculateDistance(oldLocation, newLocation, DistanceUnits.Kilometers);
                return distance;
            }
            catch
            {
                var message = "Ошибка при вычислении растояния";
                MainActivity.GetToast(this, message);
                return 0;
            }
        }

        async void SetMyPositionOnMap()
        {
            try
            {
                if (Map == null)
                {
                    return;
                }
                // No geolocation support leads to a permission request. Geolocation switched off
                // leads to the GPS settings prompt.
                if (CrossGeolocator.Current.IsGeolocationAvailable)
                {
                    if (CrossGeolocator.Current.IsGeolocationEnabled)
                    {
                        Location location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
                        // Cleared even when no fix is returned, so from then on a 0,0 camera
                        // target is no longer ignored.
                        IsInitCoordinate = false;
                        if (location != null)
                        {
                            // Site and user start at the same point, giving a distance of 0 until
                            // the user pans.
                            ConteinerPosition = UserPosition = new LatLng(location.Latitude, location.Longitude);
                            Accuracy = location.Accuracy;
                            ValideAccuracy(Accuracy);
                            string formatAccuracy = GetFormatAccuracy(Accuracy);
                            FindViewById<TextView>(Resource.Id.labelAccuracy).Text = $"Погрешность: {formatAccuracy}м";
                            if (UserPosition == null) return;
                            // Offline, the camera is not centred and no address is decoded. The
                            // user fills in the address by hand.
                            if (!SplashScreen.IsInternet) return;

                            DecodeAdress(UserPosition.Latitude, UserPosition.Longitude);
                            FocusCamera(new LatLng(UserPosition.Latitude, UserPosition.Longitude), 18);

                        }
                        else
                        {
                            MainActivity.GetToast(this, "Не удалось получить Ваше местоположение");
                        }
                    }
                    else
                    {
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
                var message = "Ошибка при получении координат пользователя";
                MainActivity.GetToast(this, message);
            }
        }

        string GetFormatAccuracy(double? accuracy)
        {
            // "F" with en-CA gives two decimals with a dot, so 12.3456 shows as 12.35.
            string formatAccuracy = accuracy.HasValue ? Accuracy.Value.ToString("F", CultureInfo.CreateSpecificCulture("en-CA")) : "Не определена";
            return formatAccuracy;
        }

        async void DecodeAdress(double latitude, double longitude)
        {
            try
            {
                // Does nothing while the form panel is hidden, which is the offline case.
                if (FindViewById<RelativeLayout>(Resource.Id.layoutApp).Visibility == ViewStates.Gone)
                    return;

                var result = await Geocoder.GetAdressByCoordinate(latitude, longitude);
                if (result == null || result.Adresses.Count == 0)
                    return;

                foreach (var adress in result.Adresses)
                {
                    try
                    {
                        // Each candidate gets its distance in kilometres to the decoded point. A
                        // candidate whose coordinates fail to parse keeps its previous Distance
                        // and causes a toast.
                        double lat = double.Parse(adress.Data.Latitude, CultureInfo.InvariantCulture);
                        double lon = double.Parse(adress.Data.Longitude, CultureInfo.InvariantCulture);
                        adress.Data.Distance = GetDistance(new Location(latitude, longitude), new Location(lat, lon));

                    }
                    catch
                    {
                        var message = "Ошибка при конвертации координат";
                        MainActivity.GetToast(this, message);
                    }

                }

                // The candidate nearest to the point is taken.
                adressModel = result.Adresses.OrderBy(e => e.Data.Distance).FirstOrDefault();
                // Overwrites whatever the user typed in txtAdress and removes a fixed region
                // prefix from the text.
                FindViewById<TextView>(Resource.Id.labelCoord).Text = txtAdress.Text = adressModel.Value.Replace("респ Башкортостан, ", "");


            }
            catch { }
        }

        void FocusCamera(LatLng latLng, float zoom)
        {
            try
            {
                if (Map == null) return;

                // The flag is set before the 300 ms animation starts, so the camera changes it
                // produces are ignored until CameraIdle.
                IsMoveCamera = true;
                var cameraUpdate = CameraUpdateFactory.NewLatLngZoom(latLng, zoom);
                Map.AnimateCamera(cameraUpdate, 300, null);
            }
            catch
            {
                var message = "Ошибка при фокусировки камеры";
                MainActivity.GetToast(this, message);
            }
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            // Assigning Map, not map, is what runs the map setup.
            Map = googleMap;
        }
    }
}
