/*
 * Shows a screen for recording a barrier checkup on one issue, collects a comment and camera
 * photos, then saves the checkup locally and hands it to a background send service. The
 * constructor seeds the checkup model with the issue id and driver name, and OnCreateView wires
 * the layout to the photo, viewer and save handlers. Each taken photo is appended to the model's
 * upload list and to two parallel lists that feed the thumbnail grid and the full-screen viewer.
 * Saving checks the comment, the host activity's position and the photo count, then stores the
 * serialized model, refreshes the stored issue and enqueues the send job.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Core.Framework.DomainModel;
using MapCheck.Droid.Activitys;
using MapCheck.Droid.Adapters;
using MapCheck.Droid.Views;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace MapCheck.Droid.Fragments
{
    /// <summary>
    /// The host activity is cast to CheckupActivity for its Position and LoadingLayout, so this
    /// fragment only works inside that activity.
    /// </summary>
    public class CheckupBarrierFragment : Fragment
    {
        ChekupBarrierModel chekupBarrierModel;

        List<string> attachmentPhoto = new List<string>();
        PhotoRecyclerAdapter adapterAttachment;
        List<AttachmentModel> attachmentsRecycler = new List<AttachmentModel>();
        string subject;
        RecyclerView recyclerAttachment;
        TextView txtComment;

        public CheckupBarrierFragment(int issueId, string subject)
        {
            this.subject = subject;

            // The driver name is taken from the signed-in user when the fragment is built, not
            // when the checkup is saved.
            chekupBarrierModel = new ChekupBarrierModel
            {
                IssueId = issueId,
                Attachments = new List<UploadModel>(),
                Chechup = new Chechup
                {
                    DriverName = SplashScreen.User.Name + " " + SplashScreen.User.LastName,
                }
            };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Use this to return your custom view for this Fragment
            View view = inflater.Inflate(Resource.Layout.fragment_checkup_barrier, container, false);


            // Tapping the background container hides the soft keyboard opened by the comment
            // field.
            view.FindViewById<LinearLayout>(Resource.Id.ActDetailGroup).Click += (s, e) => { CloseKeyBoard((View)s); };

            view.FindViewById<TextView>(Resource.Id.txtId).Text = "№ " + chekupBarrierModel.IssueId.ToString();
            view.FindViewById<TextView>(Resource.Id.txtSubject).Text = subject;
            txtComment = view.FindViewById<TextView>(Resource.Id.txtComment);

            view.FindViewById<LinearLayout>(Resource.Id.btnSelectPhoto).Click += Take_Photo;

            recyclerAttachment = view.FindViewById<RecyclerView>(Resource.Id.recyclerAttachment);

            // Thumbnails are laid out three per row.
            var layoutManagerAttachment = new NonScrollGridLayoutManager(Activity, 3);
            recyclerAttachment.SetLayoutManager(layoutManagerAttachment);

            // The adapter starts without items; Take_Photo supplies the list through SetItems
            // after each capture.
            adapterAttachment = new PhotoRecyclerAdapter(null);
            adapterAttachment.OnItemClick += AdapterAttachment_OnItemClick;
            recyclerAttachment.SetAdapter(adapterAttachment);

            view.FindViewById<Button>(Resource.Id.btnSave).Click += Save_Click;

            return view;
        }

        private void CloseKeyBoard(View view)
        {
            var imm = (InputMethodManager)Activity.GetSystemService(global::Android.Content.Context.InputMethodService);
            imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
        }

        private void Save_Click(object sender, EventArgs e)
        {
            // The second test also rejects comments made only of spaces: "   " becomes "" after
            // Replace and is refused, while other whitespace such as tabs passes.
            if (string.IsNullOrEmpty(txtComment.Text) || string.IsNullOrEmpty(txtComment.Text.Replace(" ", "")))
            {
                MainActivity.GetToast(Activity, "Введите комментарий");
                return;
            }

            // Validation order is comment, then coordinates, then at least one photo; the first
            // failing check shows its toast and stops the save.
            if (((CheckupActivity)Activity).Position == null)
            {
                MainActivity.GetToast(Activity, "Нет географических координат");
                return;
            }

            if (attachmentsRecycler.Count == 0)
            {
                MainActivity.GetToast(Activity, "Просьба прикрепить фотографию");
                return;
            }

            SendObjectClick();
        }

        /// <summary>
        /// Shows the loading overlay for the whole save; the finally block hides it whether the
        /// save succeeds or throws.
        /// </summary>
        async void SendObjectClick()
        {
            ((CheckupActivity)Activity).LoadingLayout.Visibility = ViewStates.Visible;

            try
            {
                chekupBarrierModel.Chechup.BarrierComment = txtComment.Text;
                chekupBarrierModel.Chechup.CreateInMobile = DateTime.UtcNow.ToString("yyyy.MM.dd HH:mm:ss");
                // Coordinates are formatted with the current culture, so a comma decimal separator
                // is turned into a dot, giving text like "55.75" in either case.
                chekupBarrierModel.Chechup.Latitude = ((CheckupActivity)Activity).Position?.Latitude.ToString().Replace(",", ".");
                chekupBarrierModel.Chechup.Longitude = ((CheckupActivity)Activity).Position?.Longitude.ToString().Replace(",", ".");

                // The checkup is stored first with a not-sent status, and the returned id is what
                // the send service later receives to find this row.
                var checkupId = SplashScreen.Database.AddCheckup.Inser(new AddCheckup
                {
                    Json = JsonConvert.SerializeObject(chekupBarrierModel),
                    SendType = (int)Core.Framework.Helpers.SendType.NotSend,
                });

                var issue = await SplashScreen.Database.Issue.GetByIdAsync(chekupBarrierModel.IssueId);

                // The site's last-check time is refreshed only when the site is stored, as it is
                // not before the full download; the checkup is queued either way.
                if (issue != null)
                {
                    // Only the LastCheckupTime field inside the issue's JSON is changed; note it
                    // uses a day-first format, unlike the year-first CreateInMobile stamp above.
                    var issueModel = JsonConvert.DeserializeObject<IssueModel>(issue.Json);
                    issueModel.LastCheckupTime = DateTime.UtcNow.ToString("dd.MM.yyyy HH:mm:ss");

                    // Replacing by the same Id rewrites the row, copying the other columns
                    // unchanged while updating the JSON and the last checkup date and forcing the
                    // issue visible.
                    await SplashScreen.Database.Issue.InsertOrReplaceAsync(new Issue
                    {
                        Id = issue.Id,
                        UserId = issue.UserId,
                        SubjectLower = issue.SubjectLower,
                        Json = JsonConvert.SerializeObject(issueModel),
                        AddedId = issue.AddedId,
                        StatusId = issue.StatusId,
                        IsUpdate = issue.IsUpdate,
                        LastCheckupDate = DateTime.UtcNow,
                        VisibleType = (int)Core.Framework.Helpers.VisibleType.Visible
                    });
                }

                MainActivity.GetToast(Activity, "Изменения успешно сохранены");

                Activity.OnBackPressed();

                // The intent carries the stored checkup id and the issue subject as extras for the
                // service.
                global::Android.Content.Intent serviceIntent = new global::Android.Content.Intent(Activity, typeof(MapCheck.Droid.Services.OneCheckupSendService));
                serviceIntent.PutExtra("IntentChecupId", checkupId);
                serviceIntent.PutExtra("IntentChecupSubject", subject);
                // Queuing only runs if every step above succeeded; an exception skips it, is
                // reported to App Center and shown to the user.
                MapCheck.Droid.Services.OneCheckupSendService.EnqueueWork(Activity, serviceIntent);

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                MainActivity.GetToast(Activity, ex.Message);
            }
            finally
            {
                ((CheckupActivity)Activity).LoadingLayout.Visibility = ViewStates.Gone;
            }


        }

        private void AdapterAttachment_OnItemClick(object sender, AttachmentModel e)
        {
            // The position in attachmentsRecycler is used as the start index in attachmentPhoto,
            // which relies on both lists being appended in the same order by Take_Photo.
            var position = attachmentsRecycler.IndexOf(e);

            global::Android.Content.Intent intent = new global::Android.Content.Intent(Activity, typeof(SlidePhotosActivity));
            intent.PutExtra("IntentItemIndex", position);
            intent.PutExtra("IntentSlidePhotos", attachmentPhoto.ToArray());

            StartActivity(intent);
        }

        /// <summary>
        /// Each tap captures one photo and appends it to the model's uploads, the grid list and the
        /// viewer path list.
        /// </summary>
        async void Take_Photo(object sender, EventArgs e)
        {
            try
            {
                await Plugin.Media.CrossMedia.Current.Initialize();

                // When the camera is missing or cannot take photos the handler returns without any
                // message.
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    return;
                }

                // A new GUID with dashes changed to underscores makes each name unique, in the
                // shape "image_xxxxxxxx_xxxx_..._xxxx.jpg".
                var fileName = "image_" + Guid.NewGuid().ToString().Replace("-", "_") + ".jpg";

                var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Name = fileName
                });

                // A null result is treated as no access to the file and reported with a toast; no
                // attachment is added.
                if (file == null)
                {
                    MainActivity.GetToast(Activity, "Не удалось получить доступ к файлу");
                    return;
                }

                // The upload entry keeps the generated file name and the stored file path, always
                // typed as JPEG.
                chekupBarrierModel.Attachments.Add(new UploadModel
                {
                    FileName = fileName,
                    Path = file.Path,
                    ContentType = "image/jpeg"
                });

                attachmentsRecycler.Add(new AttachmentModel
                {
                    ThumbnailUrl = file.Path,
                    ContentUrl = file.Path
                });

                // The same list instance is passed to the adapter after every capture so the grid
                // shows all photos taken so far.
                adapterAttachment.SetItems(attachmentsRecycler);

                attachmentPhoto.Add(file.Path);

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // Failures here are both reported and shown, as on the save path.
                MainActivity.GetToast(Activity, ex.Message);
            }
        }
    }
}
