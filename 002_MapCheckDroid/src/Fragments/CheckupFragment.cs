/*
 * Records a checkup for one issue. The host activity must be a CheckupActivity, which supplies the
 * coordinates and the loading overlay. OnCreateView wires the views, the event-type spinner and
 * two photo grids, one for "after" photos and one for "before" photos. Each camera shot is added
 * to three lists for its side: one for upload, one for the grid and one for the slideshow. On
 * confirm, the inputs are checked and a checkup model is built and saved locally as unsent JSON.
 * The issue's last-checkup time is then updated, a background send service is queued with the
 * saved record id, and the fragment navigates back.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using FR.Ganfra.Materialspinner;
using MapCheck.Droid.Services;
using MapCheck.Core.Framework;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Core.Framework.Database.DAL.Classes;
using MapCheck.Core.Framework.DomainModel;
using MapCheck.Droid.Activitys;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Json = Newtonsoft.Json;
using MapCheck.Droid.Adapters;
using Android.Net;
using Android.Content.PM;
using System.IO;
using Android.Provider;
using Android.Graphics;
using Android.Content;
using Android.Support.V7.Widget;
using MapCheck.Droid.Views;

namespace MapCheck.Droid.Fragments
{
    /// <summary>
    /// The fields declared at the bottom of the class only hold values after OnCreateView runs.
    /// Click handlers and SendCheckup depend on them, so they only work once the view exists.
    /// </summary>
    public class CheckupFragment : Fragment
    {
        #region Private Fields
        private string comment;
        private int issueId;
        private string subject;
        #endregion

        #region Constructor
        /// <summary>
        /// The three values are only stored here. OnCreateView uses issueId and subject to decide
        /// whether to fill the header. SendCheckup sends issueId and passes subject to the send
        /// service.
        /// </summary>
        public CheckupFragment(int issueId, string subject, string comment)
        {
            this.comment = comment;
            this.subject = subject;
            this.issueId = issueId;
        }
        #endregion

        #region Override Methods
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View view = inflater.Inflate(Resource.Layout.Checkup_Fragment, container, false);
            // Kept so SendCheckup can look the spinner up again from the inflated layout.
            BaseView = view;

            layoutConteiner = view.FindViewById<LinearLayout>(Resource.Id.layoutConteiner);
            // Tapping the empty container background hides the soft keyboard using that view's
            // window token.
            layoutConteiner.Click += (s, e) => CloseKeyBoard((View)s);

            // A null or empty comment hides the whole comment block. Otherwise the text box is
            // pre-filled and nothing else reads it back.
            if (string.IsNullOrEmpty(comment))
            {
                view.FindViewById<LinearLayout>(Resource.Id.layoutComment).Visibility = ViewStates.Gone;
            }
            else
            {
                view.FindViewById<EditText>(Resource.Id.txtComment).Text = comment;
            }

            // Кнопки добавления фотографий
            uploadPhotoUfter = view.FindViewById<LinearLayout>(Resource.Id.uploadPhotoUfter);
            // The Tag tells the shared handler which side a photo belongs to. It is boxed as an
            // int and unboxed with an (int) cast in UploadPhoto_Click. Tag 1 means "after".
            // AddPhotoByTagToAdapter treats any other value, including 2, as "before".
            uploadPhotoUfter.Tag = 1;
            uploadPhotoUfter.Click += UploadPhoto_Click;

            uploadPhotoBefore = view.FindViewById<LinearLayout>(Resource.Id.uploadPhotoBefore);
            uploadPhotoBefore.Tag = 2;
            uploadPhotoBefore.Click += UploadPhoto_Click;

            txtId = view.FindViewById<TextView>(Resource.Id.txtId);

            txtAdress = view.FindViewById<EditText>(Resource.Id.txtAdress);

            spEventType = view.FindViewById<MaterialSpinner>(Resource.Id.spEventType);

            // The spinner shows the Russian labels from eventTypes. SendCheckup later turns the
            // selected label into its English code with GetEnTypeEvent.
            var adapter = new ArrayAdapter<string>(Activity, global::Android.Resource.Layout.SimpleSpinnerItem, eventTypes);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spEventType.Adapter = adapter;
            spEventType.SetSelection(0);
            spEventType.ItemSelected += MaterialSpinner_ItemSelected;

            // Инициализация фабладат фотографии и заполнения
            photoAfterRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.photoAfterRecyclerView);
            // Грид по три ячейки
            var gridManager = new NonScrollGridLayoutManager(Activity, 3);
            photoAfterRecyclerView.SetLayoutManager(gridManager);

            // Устанавливаем адаптер
            adapterPhotoAfter = new PhotoRecyclerAdapter(null);
            // Tapping a thumbnail opens the slideshow at that photo's position.
            adapterPhotoAfter.OnItemClick += AdapterPhotoAfter_OnItemClick;
            photoAfterRecyclerView.SetAdapter(adapterPhotoAfter);

            photoBeforeRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.photoBeforeRecyclerView);
            // A separate manager instance is needed because a RecyclerView rejects a layout
            // manager that is already attached to another RecyclerView.
            gridManager = new NonScrollGridLayoutManager(Activity, 3);
            photoBeforeRecyclerView.SetLayoutManager(gridManager);

            // Устанавливаем адаптер
            adapterPhotoBefore = new PhotoRecyclerAdapter(null);
            adapterPhotoBefore.OnItemClick += AdapterPhotoBefore_OnItemClick;
            photoBeforeRecyclerView.SetAdapter(adapterPhotoBefore);

            // Привязка кнопок к объектам и Click методом
            view.FindViewById<Button>(Resource.Id.btnConfrim).Click += EditIssue_Button_Click;

            // Both a non-zero id and a non-empty subject are required to fill the header.
            // Otherwise only a toast is shown, but the view is still returned with the confirm
            // button wired.
            if (this.issueId != 0 && !string.IsNullOrEmpty(this.subject))
            {
                InitDataViews();
            }
            else
            {
                MainActivity.GetToast(Activity, "Ошибка передачи объекта");
            }

            return view;
        }

        #endregion

        #region Difine Method
        void EditIssue_Button_Click(object sender, EventArgs e)
        {
            // The method returns without sending when the helper reports invalid spinner data.
            if (!EditInspectorIssueActivity.IsValideSpinnerData(spEventType))
                return;

            // The cast assumes the host is a CheckupActivity. A null position means no fix yet, so
            // nothing is saved.
            if (((CheckupActivity)Activity).Position == null)
            {
                MainActivity.GetToast(Activity, "Нет географических координат");
                return;
            }

            // At least one photo is required on each side, because SendCheckup indexes the last
            // element of both lists.
            if (uploadsPhotosBefore.Count == 0 || uploadsPhotosAfter.Count == 0)
            {
                MainActivity.GetToast(Activity, "Просьба прикрепить фотографию");
                return;
            }

            // Passes false, so the saved model always carries RemovalRequired "false" from this
            // path.
            SendCheckup(false);
        }

        /// <summary>
        /// An async void handler, so every exception must be caught here. The overlay stays visible
        /// from start to the finally block, including across the awaited database calls.
        /// </summary>
        private async void SendCheckup(bool isRemovalRequired)
        {
            ((CheckupActivity)Activity).LoadingLayout.Visibility = ViewStates.Visible;

            try
            {
                #region Подготовка сообщения

                var addCheckupModel = new AddCheckupModel()
                {
                    Checkup = new Checkup(),
                };

                // обязательные строковые
                addCheckupModel.IssueId = issueId.ToString();
                // Only the newest photo of each side is put in the model. For example, with three
                // "after" photos, Count - 1 = 2 selects the third one taken. Earlier photos stay
                // visible in the grid only.
                addCheckupModel.PhotoAfter = uploadsPhotosAfter[uploadsPhotosAfter.Count - 1];
                addCheckupModel.PhotoBefore = uploadsPhotosBefore[uploadsPhotosBefore.Count - 1];

                // Checkup
                addCheckupModel.Checkup.Latitude = ((CheckupActivity)Activity).Position?.Latitude.ToString().Replace(",", ".");
                // ToString uses the current culture, so a comma decimal separator is replaced,
                // e.g. "55,7512" becomes "55.7512". If Position is null the value is null, though
                // the click handler has already rejected that case.
                addCheckupModel.Checkup.Longitude = ((CheckupActivity)Activity).Position?.Longitude.ToString().Replace(",", ".");
                // Stored in UTC as "yyyy.MM.dd HH:mm:ss", a different order from the "dd.MM.yyyy"
                // format written to LastCheckupTime below.
                addCheckupModel.Checkup.CreateInMobile = DateTime.UtcNow.ToString("yyyy.MM.dd HH:mm:ss");
                var spinner = BaseView.FindViewById<MaterialSpinner>(Resource.Id.spEventType);
                // If the spinner is not found, the grey-container label is used, giving
                // "grey_container".
                addCheckupModel.Checkup.EventType = spinner is null
                    ? GetEnTypeEvent(greyContainerRemovalRu)
                    : GetEnTypeEvent(spinner.SelectedItem.ToString());
                // bool.ToString gives "False", and lowering it gives "false".
                addCheckupModel.Checkup.RemovalRequired = isRemovalRequired.ToString().ToLower();
                #endregion

                #region Локальное сохранение

                // The checkup is saved with SendType NotSend before anything else, so it stays
                // stored locally. The returned id is what the send service receives.
                var id = SplashScreen.Database.AddCheckup.Inser(new AddCheckup()
                {
                    Json = Json.JsonConvert.SerializeObject(addCheckupModel),
                    SendType = (int)Core.Framework.Helpers.SendType.NotSend
                });

                // IssueId holds the integer issueId converted to a string, so int.Parse restores
                // the same number.
                var issue = await SplashScreen.Database.Issue.GetByIdAsync(int.Parse(addCheckupModel.IssueId));

                // Any failure while updating the issue is swallowed, for example issue being null
                // or its JSON failing to parse. The saved checkup is kept and the send service is
                // still queued.
                try
                {
                    var issueModel = Json.JsonConvert.DeserializeObject<IssueModel>(issue.Json);
                    issueModel.LastCheckupTime = DateTime.UtcNow.ToString("dd.MM.yyyy HH:mm:ss");

                    // The row is rewritten with its stored fields copied over. LastCheckupDate is
                    // set to local DateTime.Now, while the JSON gets a UTC string, and VisibleType
                    // is forced to Visible.
                    await SplashScreen.Database.Issue.InsertOrReplaceAsync(
                        new Issue()
                        {
                            Id = issue.Id,
                            UserId = issue.UserId,
                            SubjectLower = issue.SubjectLower,
                            Json = Json.JsonConvert.SerializeObject(issueModel),
                            AddedId = issue.AddedId,
                            StatusId = issue.StatusId,
                            IsUpdate = issue.IsUpdate,
                            LastCheckupDate = DateTime.Now,
                            VisibleType = (int)Core.Framework.Helpers.VisibleType.Visible
                        }
                        );
                }
                catch { }

                #endregion

                
                // Reports success once the local save is done; network sending happens later in
                // the service.
                MainActivity.GetToast(Activity, "Изменения успешно сохранены");

                // Запуск сервиса по отправке
                Intent serviceIntent = new Intent(Activity, typeof(OneCheckupSendService));
                // The local record id and the subject are passed under these extra keys.
                serviceIntent.PutExtra("IntentChecupId", id);
                serviceIntent.PutExtra("IntentChecupSubject", subject);
                OneCheckupSendService.EnqueueWork(Activity, serviceIntent);

                // Выходим
                Activity.OnBackPressed();
            }
            catch (Exception exception)
            {
                // Failures are only reported to App Center with no toast. The user stays on the
                // screen with the overlay hidden by finally.
                Crashes.TrackError(exception);
            }
            finally
            {
                ((CheckupActivity)Activity).LoadingLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Converts a Russian label to its English code. Any unmatched text, including NotVariables
        /// or null, falls through to the blue_container default. For example, "Вывоз бункера"
        /// returns "bunker".
        /// </summary>
        private string GetEnTypeEvent(string eventTypeRu)
        {
            string eventTypeEn = blueContainerRemovalEn;

            switch (eventTypeRu)
            {
                case blueContainerRemovalRu:
                    eventTypeEn = blueContainerRemovalEn;
                    break;
                case greyContainerRemovalRu:
                    eventTypeEn = greyContainerRemovalEn;
                    break;
                case bunkerRemovalRu:
                    eventTypeEn = bunkerRemovalEn;
                    break;
                case containerWashingRu:
                    eventTypeEn = containerWashingEn;
                    break;
                case manipulatorCleaningRu:
                    eventTypeEn = manipulatorCleaningEn;
                    break;
            }

            return eventTypeEn;
        }

        /// <summary>
        /// Валидация на "Не выбрано" в полях со слайдерами
        /// </summary>
        private void MaterialSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The helper's boolean result is discarded here.
            var spinner = sender as MaterialSpinner;
            EditInspectorIssueActivity.IsValideSpinnerData(spinner);
        }

        #region Отображение фотографий
        private void AdapterPhotoAfter_OnItemClick(object sender, AttachmentModel e)
        {
            // IndexOf uses AttachmentModel's equality. The index lines up with
            // itemsSlidePhotoAfter because AddPhotoByTagToAdapter appends to both lists together.
            var index = attachmentsAfter.IndexOf(e);
            var intent = new Intent(Activity, typeof(SlidePhotosActivity));
            intent.PutExtra("IntentItemIndex", index);
            intent.PutExtra("IntentSlidePhotos", itemsSlidePhotoAfter.ToArray());
            StartActivity(intent);
        }

        private void AdapterPhotoBefore_OnItemClick(object sender, AttachmentModel e)
        {
            // Same lookup as the "after" handler, applied to the "before" lists.
            var index = attachmentsBefore.IndexOf(e);
            var intent = new Intent(Activity, typeof(SlidePhotosActivity));
            intent.PutExtra("IntentItemIndex", index);
            intent.PutExtra("IntentSlidePhotos", itemsSlidePhotoBefore.ToArray());
            StartActivity(intent);
        }
        #endregion

        /// <summary>
        /// Only sets the header text from the constructor values. The overlay is shown and hidden
        /// within the same synchronous call.
        /// </summary>
        private void InitDataViews()
        {
            ((CheckupActivity)Activity).LoadingLayout.Visibility = ViewStates.Visible;

            //"Данные объекта": Id, адрес...
            try
            {
                txtId.Text = "№" + issueId.ToString();
                txtAdress.Text = subject;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                MainActivity.GetToast(Activity, e.Message);
            }
            finally
            {
                ((CheckupActivity)Activity).LoadingLayout.Visibility = ViewStates.Gone;
            }
        }
        #endregion

        #region Методы для фотографий
        private async void UploadPhoto_Click(object sender, EventArgs e)
        {
            try
            {
                var view = sender as View;
                // Unboxes the Tag set in OnCreateView. A view without an int Tag throws here, and
                // the catch below reports it.
                var tag = (int)view.Tag;
                await CrossMedia.Current.Initialize();

                // Returns silently, with no toast, when the device has no usable camera.
                if (!CrossMedia.Current.IsCameraAvailable ||
                    !CrossMedia.Current.IsTakePhotoSupported)
                {
                    return;
                }

                // The Guid's dashes become underscores, e.g. "image_ab12_..._ef.jpg", giving a
                // unique file name per shot.
                var fileName = $"image_{Guid.NewGuid().ToString().Replace("-", "_")}.jpg";
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Name = fileName });

                // TakePhotoAsync returns null when no photo is produced, for example when the
                // camera is dismissed.
                if (file == null)
                {
                    MainActivity.GetToast(Activity, "Не удалось получить доступ к файлу");
                    return;
                }

                AddPhotoByTagToAdapter(file.Path, fileName, tag);
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
                MainActivity.GetToast(Activity, ex.Message);
            }
        }

        /// <summary>
        /// Keeps the upload, display and slideshow lists of one side in step by appending to all
        /// three. The upload list is what SendCheckup reads, and the other two serve the grid and
        /// SlidePhotosActivity.
        /// </summary>
        private void AddPhotoByTagToAdapter(string filePath, string fileName, int tag)
        {
            //При соглашении, что тэг = 1 - это фотографии после
            if (tag == 1)
            {
                uploadsPhotosAfter.Add(new UploadModel()
                {
                    FileName = fileName,
                    Path = filePath,
                    ContentType = "image/jpeg"
                });
                attachmentsAfter.Add(new AttachmentModel()
                {
                    ThumbnailUrl = filePath,
                    ContentUrl = filePath
                });
                // The same list instance is handed to the adapter after every addition to refresh
                // the grid.
                adapterPhotoAfter.SetItems(attachmentsAfter);
                itemsSlidePhotoAfter.Add(filePath);
            }
            else
            {
                uploadsPhotosBefore.Add(new UploadModel()
                {
                    FileName = fileName,
                    Path = filePath,
                    ContentType = "image/jpeg"
                });
                attachmentsBefore.Add(new AttachmentModel()
                {
                    ThumbnailUrl = filePath,
                    ContentUrl = filePath
                });
                adapterPhotoBefore.SetItems(attachmentsBefore);
                itemsSlidePhotoBefore.Add(filePath);
            }
        }

        ///Метод для скрытия клавиатуры
        private void CloseKeyBoard(View view)
        {
            // Hides the keyboard for the window that owns the tapped view.
            InputMethodManager inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
        }
        #endregion

        #region Отображение и формирование списков
        // Перечисления для списков, чтобы не захламлять код
        private const string SelecetValueErrorMessage = "Значение не может быть 'Не выбрано'";
        /// <summary>
        /// Not offered in eventTypes. If passed to GetEnTypeEvent, it maps to the blue_container
        /// default.
        /// </summary>
        private const string NotVariables = "Не выбрано";
        private const string blueContainerRemovalRu = "Вывоз мусора с раздельным сбором";
        private const string greyContainerRemovalRu = "Вывоз несортируемых отходов";
        private const string bunkerRemovalRu = "Вывоз бункера";
        private const string containerWashingRu = "Мойка контейнера";
        private const string manipulatorCleaningRu = "Уборка манипулятором";
        private const string blueContainerRemovalEn = "blue_container";
        private const string greyContainerRemovalEn = "grey_container";
        private const string bunkerRemovalEn = "bunker";
        private const string containerWashingEn = "container_washing";
        private const string manipulatorCleaningEn = "manipulator_cleaning";

        /// <summary>
        /// Only two of the five labels are offered. GetEnTypeEvent can still map all five, and
        /// index 0 is the grey-container label.
        /// </summary>
        readonly List<string> eventTypes = new List<string>()
        {
            greyContainerRemovalRu,
            bunkerRemovalRu,
        };

        // Списки адресов и миниатюр
        List<string> itemsSlidePhotoBefore = new List<string>();
        /// <summary>
        /// Items in these lists are added only in AddPhotoByTagToAdapter and never removed while
        /// the fragment lives.
        /// </summary>
        List<UploadModel> uploadsPhotosBefore = new List<UploadModel>();
        List<AttachmentModel> attachmentsBefore = new List<AttachmentModel>();

        List<string> itemsSlidePhotoAfter = new List<string>();
        /// <summary>
        /// The last element of this list becomes PhotoAfter in SendCheckup.
        /// </summary>
        List<UploadModel> uploadsPhotosAfter = new List<UploadModel>();
        List<AttachmentModel> attachmentsAfter = new List<AttachmentModel>();

        #region Адаптеры

        // Адаптеры для дисплеев с фотографиями
        PhotoRecyclerAdapter adapterPhotoAfter;
        /// <summary>
        /// Created in OnCreateView with a null initial item set and filled by SetItems.
        /// </summary>
        PhotoRecyclerAdapter adapterPhotoBefore;

        // Лэйауты для загрузки фотографий
        LinearLayout uploadPhotoUfter;
        /// <summary>
        /// Tagged 2 in OnCreateView; both upload buttons share UploadPhoto_Click.
        /// </summary>
        LinearLayout uploadPhotoBefore;

        // Пустой лэйут для клавиатуры
        LinearLayout layoutConteiner;

        #endregion

        #region Объявление полей страницы и установка/инициализация обработчиков
        
        // Данные об объекте
        TextView txtId;
        /// <summary>
        /// Filled with the subject by InitDataViews, and not read back when sending.
        /// </summary>
        EditText txtAdress;

        // Данные свойства объекта
        MaterialSpinner spEventType;

        // Списки с фотографиями
        RecyclerView photoAfterRecyclerView;
        /// <summary>
        /// Uses its own three-column non-scrolling grid manager.
        /// </summary>
        RecyclerView photoBeforeRecyclerView;

        /// <summary>
        /// Set in OnCreateView and read in SendCheckup to find the spinner again.
        /// </summary>
        View BaseView;
        #endregion
        #endregion
    }
}
