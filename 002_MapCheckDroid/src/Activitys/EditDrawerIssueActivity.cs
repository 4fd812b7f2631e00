/*
 * Screen for recording a check on an issue: it shows the issue id and subject passed in the
 * Intent, fills latitude and longitude from the device position, lets the user take "before" and
 * "after" photos and pick an event type, then submits a checkup. OnCreate wires the views and,
 * only when the Intent carries a non-zero id and a subject, registers a location-provider receiver
 * and calls InitDataViews, which calls SetMyPosition. Each photo goes through
 * UploadPhotoUfter_Click, then ShowAlerUploadPhoto, which appends to the parallel upload,
 * attachment and path lists for one side. The submit button validates, asks whether removal is
 * required and calls SendCheckup. Both the photo step and SendCheckup read the "SettingOffline"
 * setting: "False" or a missing row sends to the API, and "True" stores the data in the local
 * database instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Karumi.Dexter.Listener;
using Com.Karumi.Dexter.Listener.Multi;
using FR.Ganfra.Materialspinner;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Droid.Adapters;
using MapCheck.Droid.BroadcastRecevers;
using MapCheck.Droid.Framework.Helpers;
using MapCheck.Droid.Listeners;
using MapCheck.Droid.Views;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Android.Runtime;
using Android.Support.V7.Widget;
using Com.Karumi.Dexter;
using Newtonsoft.Json.Linq;
using Android.Support.V7.App;

namespace MapCheck.Droid.Activitys
{

    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "EditDrawerIssueActivity" , ConfigurationChanges =ConfigChanges.Orientation|ConfigChanges.ScreenSize|ConfigChanges.Keyboard|ConfigChanges.KeyboardHidden ,Theme ="@style/Theme.DesignDemo")]
    public class EditDrawerIssueActivity : AppCompatActivity, IMultiplePermissionsListener
    {
        /// <summary>
        /// Spinner entries in display order, with the NotVariables placeholder at position 0
        /// followed by the five Russian event names that GetEnTypeEvent maps to API codes. Adding
        /// an entry here needs a matching case there, or the entry is sent as
        /// blueContainerRemovalEn.
        /// </summary>
        private readonly List<String> eventTypes = new List<String>()
        {
            NotVariables, greyContainerRemovalRu, blueContainerRemovalRu, bunkerRemovalRu, containerWashingRu, manipulatorCleaningRu
        };


        /// <summary>
        /// Request object filled in SendCheckup and either posted to the API or serialized into the
        /// local queue. It lives as long as the activity, so a repeated submit overwrites the same
        /// instance.
        /// </summary>
        private AddCheckupModel AddCheckup = new AddCheckupModel { Checkup = new Checkup() };
        /// <summary>
        /// Local model built in InitDataViews from the Intent values only. Its image URLs are the
        /// literal text "null", not a null reference.
        /// </summary>
        private CheckupModelRsp IssueChechup;
        /// <summary>
        /// Local file paths of the "before" photos, passed to SlidePhotosActivity. Kept in step
        /// with attachmentsBefore so an index in one is valid in the other.
        /// </summary>
        private List<string> itemsSlidePhotoBefore = new List<string>();
        /// <summary>
        /// Upload records for "before" photos. Only the last entry is sent by SendCheckup. Online,
        /// Token is the server token. Offline, it is the local file path.
        /// </summary>
        private List<UploadModel> uploadsPhotosBefore = new List<UploadModel>();
        /// <summary>
        /// Items shown by adapterPhotoBefore. Its index is used to locate the tapped photo in
        /// itemsSlidePhotoBefore.
        /// </summary>
        private List<AttachmentModel> attachmentsBefore = new List<AttachmentModel>();

        /// <summary>
        /// Local file paths of the "after" photos, kept in step with attachmentsAfter for the slide
        /// viewer.
        /// </summary>
        private List<string> itemsSlidePhotoAfter = new List<string>();
        /// <summary>
        /// Upload records for "after" photos. SendCheckup uses the last one, and
        /// EditIssue_Button_Click requires at least one.
        /// </summary>
        private List<UploadModel> uploadsPhotosAfter = new List<UploadModel>();
        /// <summary>
        /// Items shown by adapterPhotoAfter, appended in the same order as itemsSlidePhotoAfter.
        /// </summary>
        private List<AttachmentModel> attachmentsAfter = new List<AttachmentModel>();

        private PhotoRecyclerAdapter adapterPhotoAfter;
        private PhotoRecyclerAdapter adapterPhotoBefore;
        /// <summary>
        /// Feeds eventTypes to spEventType, so the spinner's selected item is one of those strings.
        /// </summary>
        private ArrayAdapter<String> adapterEventTypes;

        private Android.Support.V7.Widget.Toolbar toolBar;
        /// <summary>
        /// Overlay shown during long operations. Its empty click handler consumes taps so controls
        /// beneath it do not react.
        /// </summary>
        private FrameLayout loadingLayout;

        /// <summary>
        /// Tapping this layout starts a photo for the "after" list. Its Tag of 1 selects that list
        /// in ShowAlerUploadPhoto.
        /// </summary>
        private LinearLayout uploadPhotoUfter;
        /// <summary>
        /// Tapping this layout starts a photo for the "before" list. Its Tag of 2 falls to the else
        /// branches that fill the "before" collections.
        /// </summary>
        private LinearLayout uploadPhotoBefore;
        /// <summary>
        /// Root container. Tapping empty space in it hides the soft keyboard.
        /// </summary>
        private LinearLayout layoutConteiner;

        private TextView txtId;
        private EditText txtAdress;
        private EditText txtLatitude;
        private EditText txtLongtitude;

        private MaterialSpinner spEventType;
        private RecyclerView photoAfterRecyclerView;
        private RecyclerView photoBeforeRecyclerView;
        /// <summary>
        /// Issue subject from the Intent. It gates initialization in OnCreate and is copied into
        /// IssueChechup.
        /// </summary>
        private string intentIssueSubject;
        /// <summary>
        /// Created and registered only when the Intent is valid. OnDestroy checks it for null for
        /// that reason.
        /// </summary>
        private LocationReceiver receiver;

        /// <summary>
        /// Display names of event types. They are const so the eventTypes initializer and the
        /// switch cases in GetEnTypeEvent can use them.
        /// </summary>
        private const string blueContainerRemovalRu = "Вывоз мусора с раздельным сбором";
        private const string greyContainerRemovalRu = "Вывоз несортируемых отходов";
        private const string bunkerRemovalRu = "Вывоз бункера";
        private const string containerWashingRu = "Мойка контейнера";
        private const string manipulatorCleaningRu = "Уборка манипулятором";

        /// <summary>
        /// API codes returned by GetEnTypeEvent, one per display name above.
        /// </summary>
        private const string blueContainerRemovalEn = "blue_container";
        private const string greyContainerRemovalEn = "grey_container";
        private const string bunkerRemovalEn = "bunker";
        private const string containerWashingEn = "container_washing";
        private const string manipulatorCleaningEn = "manipulator_cleaning";
        /// <summary>
        /// Error text for the placeholder selection. It is not read in the code shown here.
        /// </summary>
        private const string SelecetValueErrorMessage = "Значение не может быть 'Не выбрано'";
        /// <summary>
        /// Placeholder shown as the first spinner entry. GetEnTypeEvent has no case for it, so it
        /// would fall to the default code.
        /// </summary>
        private const string NotVariables = "Не выбрано";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The layout must be set before any FindViewById call below can find its views.
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityEditDrawerIssue);

            toolBar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            toolBar.Title = "Редактирование";
            SetSupportActionBar(toolBar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_24dp);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            layoutConteiner = FindViewById<LinearLayout>(Resource.Id.editIssue_Linear_Conteiner);
            layoutConteiner.Click += (s, e) =>
            {
                View v = (View)s;
                CloseKeyBoard(v);
            };

            string issueComment = Intent.GetStringExtra("IntentIssueComment");
            // An empty or missing comment extra is shown as a fixed placeholder text instead of a
            // blank field.
            FindViewById<TextView>(Resource.Id.editIssue_TxtView_Comment).Text = string.IsNullOrEmpty(issueComment) ? "Отсутствует" : issueComment;
            loadingLayout = FindViewById<FrameLayout>(Resource.Id.progressBarContainer);
            loadingLayout.Click += (s, e) => { }; 

            uploadPhotoUfter = FindViewById<LinearLayout>(Resource.Id.layoutPhotoAfter);
            // The tag is unboxed as int in UploadPhotoUfter_Click. 1 means "after", and any other
            // value means "before".
            uploadPhotoUfter.Tag = 1; 
            uploadPhotoUfter.Click += UploadPhotoUfter_Click;

            uploadPhotoBefore = FindViewById<LinearLayout>(Resource.Id.layoutPhotoBefore);
            uploadPhotoBefore.Tag = 2; 
            // Both photo areas share one handler and differ only by their Tag.
            uploadPhotoBefore.Click += UploadPhotoUfter_Click;

            txtId = FindViewById<TextView>(Resource.Id.editIssue_TxtView_Id);
            txtAdress = FindViewById<EditText>(Resource.Id.editIssue_TxtView_Address);
            txtLatitude = FindViewById<EditText>(Resource.Id.editIssue_TxtView_Latitude);
            txtLongtitude = FindViewById<EditText>(Resource.Id.editIssue_TxtView_Longtitude);

            spEventType = FindViewById<MaterialSpinner>(Resource.Id.editIssue_Spinner_eventType);
            adapterEventTypes = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleSpinnerItem, eventTypes);
            adapterEventTypes.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spEventType.Adapter = adapterEventTypes;
            spEventType.ItemSelected += MaterialSpinner_ItemSelected;

            photoAfterRecyclerView = FindViewById<RecyclerView>(Resource.Id.editIssue_RecicleView_PhotoAfter);
            // Three-column grid. The same setup is repeated for the "before" list below.
            NonScrollGridLayoutManager gridLayoutManagerPhotoAfter = new NonScrollGridLayoutManager(this, 3);
            photoAfterRecyclerView.SetLayoutManager(gridLayoutManagerPhotoAfter);
            adapterPhotoAfter = new PhotoRecyclerAdapter();
            adapterPhotoAfter.OnItemClick += AdapterPhotoAfter_OnItemClick;
            photoAfterRecyclerView.SetAdapter(adapterPhotoAfter);

            photoBeforeRecyclerView = FindViewById<RecyclerView>(Resource.Id.editIssue_RecicleView_PhotoBefore);
            NonScrollGridLayoutManager gridLayoutManagerPhotoBefore = new NonScrollGridLayoutManager(this, 3);
            photoBeforeRecyclerView.SetLayoutManager(gridLayoutManagerPhotoBefore);
            adapterPhotoBefore = new PhotoRecyclerAdapter();
            adapterPhotoBefore.OnItemClick += AdapterPhotoBefore_OnItemClick;
            photoBeforeRecyclerView.SetAdapter(adapterPhotoBefore);


            FindViewById<Button>(Resource.Id.EditIssueButton).Click += EditIssue_Button_Click;


            intentIssueSubject = Intent.GetStringExtra("IntentIssueSubject");
            int intentIssueId = Intent.GetIntExtra("IntentItemId", 0);
            // Both extras are required. With id 0 (the default when the extra is missing) or an
            // empty subject, only an error toast is shown, no receiver is registered and the
            // fields stay empty.
            if (intentIssueId != 0 && !string.IsNullOrEmpty(intentIssueSubject))
            {
                receiver = new LocationReceiver();
                receiver.GpsEnabledChanged += Receiver_GpsEnabledChanged; 
                // Listens for system location-provider changes so coordinates can be fetched again
                // when GPS is switched on.
                RegisterReceiver(receiver, new IntentFilter("android.location.PROVIDERS_CHANGED"));


                InitDataViews(intentIssueId);
                // Returns early so the error toast below runs only for invalid Intent data.
                return;
            }
            MainActivity.GetToast(this, "Ошибка передачи объекта");


        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unregisters only if OnCreate registered the receiver. Calling UnregisterReceiver for
            // a receiver that was never registered throws.
            if (receiver != null)
                UnregisterReceiver(receiver);
        }

        private void InitDataViews(int id)
        {
            // SetMyPosition is async void and is not awaited, so the finally block hides the
            // overlay before the position arrives. Coordinates fill in later on their own.
            loadingLayout.Visibility = ViewStates.Visible;
            try
            {
                // Builds the model only from Intent data. No request is made here. The id shown in
                // txtId is later parsed back in SendCheckup.
                IssueChechup = new CheckupModelRsp
                {
                    Checkup = new CheckupModel { IssueId = id, IssueSubject = intentIssueSubject, UrlImageAfter = "null", UrlImageBefore = "null" }
                };
                txtId.Text = IssueChechup.Checkup.IssueId.ToString();
                txtAdress.Text = IssueChechup.Checkup.IssueSubject;
                SetMyPosition();
            }
            catch (Exception e)
            {
                MainActivity.GetToast(this, e.Message);
            }
            finally
            {
                loadingLayout.Visibility = ViewStates.Gone;
            }
        }

        private void CloseKeyBoard(View view)
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
            // NotAlways hides the keyboard unless it was opened explicitly by the user.
            imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
        }

        /// <summary>
        /// Fills the coordinate fields from the geolocator with a 1-second timeout. An unavailable
        /// geolocator leads to a permission request, disabled location leads to the settings
        /// prompt, and a null result or any exception leads to a toast.
        /// </summary>
        private async void SetMyPosition()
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
                            // ToString uses the current culture, so the decimal separator may be a
                            // comma. SendCheckup turns a value like "55,75" into "55.75".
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
                        // check location service
                        MainActivity.ShowAlertGpsSetting(this);
                    }
                }
                else
                {
                    // When geolocation is reported unavailable, the location permissions are
                    // requested through Dexter, with this activity as the result listener.
                    this.CheckPermissionLocation();
                }
            }
            catch
            {
                string message = "Ошибка при получении координат пользователя";
                MainActivity.GetToast(this, message);
            }
        }

        private void CheckPermissionLocation()
        {
            // Requests both coarse and fine location. Callbacks come back to
            // OnPermissionRationaleShouldBeShown and OnPermissionsChecked on this activity.
            Dexter.WithActivity(this)
                  .WithPermissions(
                      Android.Manifest.Permission.AccessCoarseLocation,
                      Android.Manifest.Permission.AccessFineLocation)
                      .WithListener(this)
                  .WithErrorListener(new ErrorPermissionListener())
                  .Check();
        }

        /// <summary>
        /// Fired by LocationReceiver on provider changes and retries SetMyPosition. SetMyPosition
        /// catches its own exceptions, so the empty catch here only covers a synchronous throw.
        /// </summary>
        private void Receiver_GpsEnabledChanged(object sender, EventArgs e)
        {
            if (txtLatitude == null && txtLongtitude == null)
            {
                return;
            }
            try
            {
                SetMyPosition();
            }
            catch
            {
            }
        }

        private void AdapterPhotoBefore_OnItemClick(object sender, AttachmentModel e)
        {
            // The tapped item's position in attachmentsBefore equals the position of its path in
            // itemsSlidePhotoBefore, because both lists are appended together. The viewer
            // therefore opens on the same photo.
            int i = this.attachmentsBefore.IndexOf(e);
            var intent = new Intent(this, typeof(SlidePhotosActivity));
            intent.PutExtra("IntentItemIndex", i);
            intent.PutExtra("IntentSlidePhotos", this.itemsSlidePhotoBefore.ToArray());
            StartActivity(intent);
        }

        private void AdapterPhotoAfter_OnItemClick(object sender, AttachmentModel e)
        {
            // Same lookup for the "after" list. For example, tapping the third "after" photo sends
            // index 2 with all "after" paths.
            int i = this.attachmentsAfter.IndexOf(e);
            var intent = new Intent(this, typeof(SlidePhotosActivity));
            intent.PutExtra("IntentItemIndex", i);
            intent.PutExtra("IntentSlidePhotos", this.itemsSlidePhotoAfter.ToArray());
            StartActivity(intent);
        }
        /// <summary>
        /// Shared photo handler. It reads the side from the view Tag, initializes the media plugin
        /// and takes a photo with a unique name. It returns silently when no camera or photo
        /// support exists, and shows a toast when the user gets no file back.
        /// </summary>
        private async void UploadPhotoUfter_Click(object sender, EventArgs e)
        {
            try
            {
                View v = (View)sender;
                var tag = (int)v.Tag;

                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    return;
                }

                // A GUID without hyphens makes each capture name unique, for example image_<32 hex
                // chars split by underscores>.jpg. The same name is later stored as
                // UploadModel.FileName.
                var fileName = $"image_{Guid.NewGuid().ToString().Replace("-", "_")}.jpg";

                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Name = fileName,
                });

                if (file == null)
                {
                    MainActivity.GetToast(this, "Не удалось получить доступ к файлу");
                    return;
                }
                ShowAlerUploadPhoto(file.Path, fileName, tag);
            }
            catch (Exception ex)
            {
                MainActivity.GetToast(this, ex.Message);
            }
        }

        /// <summary>
        /// Loads the photo scaled to 750x500 on a background task, then shows a preview dialog on
        /// the UI thread. Only the OK button records the photo, so Cancel leaves all lists
        /// unchanged.
        /// </summary>
        private void ShowAlerUploadPhoto(string filePath, string fileName, int tag)
        {
            loadingLayout.Visibility = ViewStates.Visible;

            // The bitmap decode runs off the UI thread. The overlay stays visible until the
            // RunOnUiThread block below shows the dialog.
            Task.Run(() =>
                    {
                        var bitmap = BitmapHelper.LoadAndResizeBitmap(filePath, 750, 500); // width, height

                        ImageView img = new ImageView(this);
                        img.SetScaleType(ImageView.ScaleType.CenterCrop);
                        img.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        img.SetImageBitmap(bitmap);

                        var alert = new Android.Support.V7.App.AlertDialog.Builder(this);
                        alert.SetView(img);
                        alert.SetNegativeButton("Отмена", (senderAlert, args) =>
                        {

                        });
                        alert.SetPositiveButton("Ок", async (senderAlert, args) =>
                        {
                            loadingLayout.Visibility = ViewStates.Visible;
                            try
                            {
                                // Read again on every OK press, so switching offline mode while
                                // the screen is open affects the next photo.
                                // LastDatetimeUpdateData is fetched but not used in this method.
                                var OfflineSetting = await SplashScreen.Database.Setting.GetAsync("SettingOffline");
                                var LastDatetimeUpdateData = await SplashScreen.Database.Setting.GetAsync("SettingDateUpdated");
                                #region online
                                // bool.ToString() gives "False" or "True", so this compares
                                // against those exact strings. A missing setting row counts as
                                // online.
                                if (OfflineSetting == null || OfflineSetting?.Value == false.ToString())
                                {
                                    if (SplashScreen.IsInternet)
                                    {
                                        byte[] bytes;

                                        using (var stream = new MemoryStream())
                                        {
                                            // Recompresses the already resized bitmap as JPEG at
                                            // quality 100. These bytes, not the original file, are
                                            // uploaded.
                                            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                                            bytes = stream.ToArray();
                                        }

                                        var result = await SplashScreen.ApiClient.Upload.UploadFileAsync(bytes);

                                        // Accepts either of the two success codes defined in
                                        // HttpCodeMobile. Any other code shows a toast and records
                                        // nothing.
                                        if ((int)result.StatusCod == (int)HttpCodeMobile.успешное_выполнение_запроса || (int)result.StatusCod == (int)HttpCodeMobile.ресурс_успешно_создан)
                                        {
                                            if (tag == 1)
                                            {
                                                // All four collections for the chosen side grow
                                                // together. Only uploadsPhotos* reach the server,
                                                // and the others feed the grid and the slide viewer.
                                                uploadsPhotosAfter.Add(new UploadModel { FileName = fileName, Token = result.Upload.Token, ContentType = "image/jpeg" });
                                                attachmentsAfter.Add(new AttachmentModel() { ThumbnailUrl = filePath, ContentUrl = filePath, });
                                                adapterPhotoAfter.SetItems(attachmentsAfter);
                                                itemsSlidePhotoAfter.Add(filePath);
                                            }
                                            else
                                            {
                                                uploadsPhotosBefore.Add(new UploadModel { FileName = fileName, Token = result.Upload.Token, ContentType = "image/jpeg" });
                                                attachmentsBefore.Add(new AttachmentModel() { ThumbnailUrl = filePath, ContentUrl = filePath, });
                                                adapterPhotoBefore.SetItems(attachmentsBefore);
                                                itemsSlidePhotoBefore.Add(filePath);
                                            }
                                        }
                                        else
                                        {
                                            MainActivity.GetToast(this, "Не удалось загрузить фото, попробуйте позже");
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // With no connection in online mode, nothing is recorded.
                                        // The offline block below does not run, because its
                                        // condition needs the setting to be "True".
                                        MainActivity.GetToast(this, "Нет интернет соединения. Подключитесь к стабильному интернет соединению и включите оффлайн режим");
                                    }
                                }
                                #endregion
                                #region offline
                                // A separate if rather than else. It runs only for the exact value
                                // "True", so a setting with any other value records the photo in
                                // neither branch.
                                if (OfflineSetting?.Value == true.ToString())
                                {
                                    if (tag == 1)
                                    {
                                        // Offline, there is no server token yet, so the local file
                                        // path is stored in Token and the queued checkup later
                                        // carries that path.
                                        uploadsPhotosAfter.Add(new UploadModel { FileName = fileName, Token = filePath, ContentType = "image/jpeg" });
                                        attachmentsAfter.Add(new AttachmentModel() { ThumbnailUrl = filePath, ContentUrl = filePath, });
                                        adapterPhotoAfter.SetItems(attachmentsAfter);
                                        itemsSlidePhotoAfter.Add(filePath);
                                    }
                                    else
                                    {
                                        uploadsPhotosBefore.Add(new UploadModel { FileName = fileName, Token = filePath, ContentType = "image/jpeg" });
                                        attachmentsBefore.Add(new AttachmentModel() { ThumbnailUrl = filePath, ContentUrl = filePath, });
                                        adapterPhotoBefore.SetItems(attachmentsBefore);
                                        itemsSlidePhotoBefore.Add(filePath);
                                    }
                                }
                                #endregion
                            }
                            catch
                            {
                                // Any failure in upload or setting lookup ends here. The lists are
                                // left as they were before the failing step.
                                MainActivity.GetToast(this, "Не удалось загрузить фото, попробуйте позже");
                            }
                            finally
                            {
                                loadingLayout.Visibility = ViewStates.Gone;
                            }
                        });

                        // The dialog must be created and shown on the UI thread, so it is posted
                        // from the background task after the bitmap is ready.
                        RunOnUiThread(() =>
                        {
                            loadingLayout.Visibility = ViewStates.Gone;
                            var dialog = alert.Create();
                            dialog.Show();
                        });
                    }
            );



        }

        /// <summary>
        /// Submit flow: spinner check, then coordinates present, then at least one photo on each
        /// side. Only when all pass is the removal question shown, and the answer leads to
        /// SendCheckup.
        /// </summary>
        private void EditIssue_Button_Click(object sender, EventArgs e)
        {
            if (!EditInspectorIssueActivity.IsValideSpinnerData(spEventType))
            {
                return;
            }

            if (String.IsNullOrEmpty(txtLatitude.Text) || String.IsNullOrEmpty(txtLongtitude.Text))
            {
                MainActivity.GetToast(this, "Нет географических координат");
                return;
            }

            // Requires both lists to be non-empty. This guarantees that the Count - 1 indexes in
            // SendCheckup are valid.
            if (!(uploadsPhotosBefore.Count > 0 && uploadsPhotosAfter.Count > 0))
            {
                MainActivity.GetToast(this, "Просьба прикрепить фотографию");
                return;
            }

            GetAlertNeedRemovalRequired();


        }

        /// <summary>
        /// Asks whether site cleanup is required. The answer becomes RemovalRequired as "true" or
        /// "false".
        /// </summary>
        private void GetAlertNeedRemovalRequired()
        {
            var alert = new Android.Support.V7.App.AlertDialog.Builder(this);
            alert.SetTitle("Требуется уборка площадки?");
            alert.SetNegativeButton("Нет", (senderAlert, args) =>
            {
                SendCheckup(false);
            });
            alert.SetPositiveButton("Да", (s, e) =>
            {
                SendCheckup(true);
            });
            Dialog dialogEdit = alert.Create();
            // The dialog is non-cancelable, so it closes only through Yes or No, and each of them
            // triggers a submission.
            dialogEdit.SetCancelable(false);
            dialogEdit.Show();
        }

        /// <summary>
        /// Fills AddCheckup from the screen and sends it. Online, it posts to the API. Offline, it
        /// queues the serialized request and hides the local issue. On success in either mode it
        /// toasts and goes back.
        /// </summary>
        private async void SendCheckup(bool isRemovalRequired)
        {
            loadingLayout.Visibility = ViewStates.Visible;
            try
            {

                AddCheckup.IssueId = txtId.Text;
                // Only the most recent photo of each side is sent. With three "after" photos,
                // index 2 is used and the earlier two are dropped from the request.
                AddCheckup.PhotoAfter = uploadsPhotosAfter[uploadsPhotosAfter.Count - 1];
                AddCheckup.PhotoBefore = uploadsPhotosBefore[uploadsPhotosBefore.Count - 1];
                AddCheckup.Checkup.Latitude = txtLatitude.Text.Replace(",", ".");
                AddCheckup.Checkup.Longitude = txtLongtitude.Text.Replace(",", ".");
                // Creation time is in UTC with dots in the date part. The offline issue update
                // below uses local time and a day-first format instead.
                AddCheckup.Checkup.CreateInMobile = DateTime.UtcNow.ToString("yyyy.MM.dd HH:mm:ss");
                // SelectedItem is one of the eventTypes strings. GetEnTypeEvent turns the display
                // text into the API code.
                AddCheckup.Checkup.EventType = GetEnTypeEvent(spEventType.SelectedItem.ToString());
                // Lower-cases the bool text, for example True becomes "true".
                AddCheckup.Checkup.RemovalRequired = isRemovalRequired.ToString().ToLower();


                var OfflineSetting = await SplashScreen.Database.Setting.GetAsync("SettingOffline");
                var LastDatetimeUpdateData = await SplashScreen.Database.Setting.GetAsync("SettingDateUpdated");

                #region online
                if (OfflineSetting == null || OfflineSetting?.Value == false.ToString())
                {

                    if (SplashScreen.IsInternet)
                    {
                        var result = await SplashScreen.ApiClient.Chechup.AddChechupAsync(AddCheckup);
                        // Success requires the success HTTP code and either status ok or an error
                        // of checkup_already_created, so a repeat of an already created checkup
                        // also counts as done.
                        if ((int)result.StatusCod == (int)HttpCodeMobile.успешное_выполнение_запроса && (result.Status == ResponseStatusMobile.ok.ToString() || (result.Status == ResponseStatusMobile.error.ToString() && result.Error == ResponseErrorMobile.checkup_already_created.ToString())))
                        {
                            MainActivity.GetToast(this, "Изменения успешно внесены");
                            OnBackPressed();
                        }
                        else
                        {
                            MainActivity.GetToast(this, "Ошибка сервера");
                        }
                    }
                    else
                    {
                        MainActivity.GetToast(this, "Нет интернет соединения. Подключитесь к стабильному интернет соединению и включите оффлайн режим");
                    }

                }
                #endregion

                #region offline
                // Exact match on "True", as in the photo step. In this mode, nothing is sent to
                // the API here and the request is queued in the local database as not sent.
                if (OfflineSetting?.Value == true.ToString())
                {
                    /*Сохранить обращения, которое юзер хочет добавить*/
                    SplashScreen.Database.AddCheckup.Inser(new Core.Framework.DomainModel.AddCheckup
                    {
                        Json = JsonConvert.SerializeObject(AddCheckup),
                        SendType = (int)Core.Framework.Helpers.SendType.NotSend
                    });

                    // The issue id comes from txtId, which was filled from the Intent. If no local
                    // row exists, reading its Json throws and the catch below shows the failure
                    // toast.
                    var IssueLocalDB = await SplashScreen.Database.Issue.GetByIdAsync(int.Parse(AddCheckup.IssueId));
                    // The issue is stored as JSON in the row. It is deserialized so that only
                    // LastCheckupTime changes before it is written back.
                    var IssueLocalDBjson = JsonConvert.DeserializeObject<IssueModel>(IssueLocalDB.Json);
                    IssueLocalDBjson.LastCheckupTime = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");

                    await SplashScreen.Database.Issue.InsertOrReplaceAsync(new Core.Framework.DomainModel.Issue
                    {
                        /*Редактируем обращение, которое юзер только что редактировал*/
                        Id = IssueLocalDB.Id,
                        UserId = IssueLocalDB.UserId,
                        SubjectLower = IssueLocalDB.SubjectLower,
                        Json = JsonConvert.SerializeObject(IssueLocalDBjson),
                        AddedId = IssueLocalDB.AddedId,
                        StatusId = IssueLocalDB.StatusId,
                        IsUpdate = IssueLocalDB.IsUpdate,
                        VisibleType = (int)Core.Framework.Helpers.VisibleType.Invisible /*Показывать его больше не нужно*/
                    });

                    MainActivity.GetToast(this, "Изменения успешно внесены");
                    OnBackPressed();
                }

                #endregion




            }
            catch
            {
                MainActivity.GetToast(this, "Не удалось сохранить изменения");
            }
            finally
            {
                loadingLayout.Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// Maps a spinner display name to its API code. Any other text, including the NotVariables
        /// placeholder, returns blueContainerRemovalEn.
        /// </summary>
        private string GetEnTypeEvent(string eventTypeRu)
        {
            switch (eventTypeRu)
            {
                case blueContainerRemovalRu: return blueContainerRemovalEn;
                case greyContainerRemovalRu: return greyContainerRemovalEn;
                case bunkerRemovalRu: return bunkerRemovalEn;
                case containerWashingRu: return containerWashingEn;
                case manipulatorCleaningRu: return manipulatorCleaningEn;
                default: return blueContainerRemovalEn;
            }

        }

        private void MaterialSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            MaterialSpinner spinner = (MaterialSpinner)sender;
            // Runs the shared spinner check on every selection and ignores the result. The submit
            // button calls the same check and stops if it fails.
            EditInspectorIssueActivity.IsValideSpinnerData(spinner);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            // The toolbar up arrow behaves like the system back button.
            if (id == Android.Resource.Id.Home)
            {
                this.OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public void OnPermissionRationaleShouldBeShown(IList<PermissionRequest> p0, Com.Karumi.Dexter.IPermissionToken token)
        {
            // Continues the request straight away, with no explanation shown to the user first.
            token.ContinuePermissionRequest();
        }

        public void OnPermissionsChecked(MultiplePermissionsReport p0)
        {

        }
    }
}
