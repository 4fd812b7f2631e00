/*
 * Handles the sign-in screen. OnCreate wires up the views, asks for location, camera and storage
 * permissions, and attaches the sign-in button handler. That handler checks that both fields are
 * filled in and that SplashScreen reports a connection, then asks SplashScreen.ApiClient for the
 * user. On an OK reply it saves the login, password and profile to SplashScreen.Database and opens
 * MainActivity. A full-screen loading layout stays visible while the request runs. Back needs two
 * presses within two seconds to send the app to the home screen.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Com.Karumi.Dexter;
using Com.Karumi.Dexter.Listener;
using Com.Karumi.Dexter.Listener.Multi;
using MapCheck.Core.Framework.DomainModel;
using MapCheck.Droid.Listeners;
using Newtonsoft.Json;
using Plugin.CurrentActivity;
using Plugin.Geolocator;
using Plugin.Permissions;
using Button = Android.Widget.Button;
using EditText = Android.Widget.EditText;
using Handler = Android.OS.Handler;
using Path = Android.Graphics.Path;
using View = Android.Views.View;

namespace MapCheck.Droid.Activitys
{
    [Activity(Label = "AuthorizationActivity", Theme = "@style/Theme.DesignDemo",
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
    public class AuthorizationActivity : AppCompatActivity, IMultiplePermissionsListener
    {
        /// <summary>
        /// Flipped by TogleVisiblePassword; false means the password is masked.
        /// </summary>
        private bool visiblePassword;
        /// <summary>
        /// Set by the first back press and cleared two seconds later, so only a second press inside
        /// that window leaves.
        /// </summary>
        private bool isHomeBack;
        private RelativeLayout loadingLayout;
        private FrameLayout activityLayout;
        private ImageView imgVisiblePassword;
        private EditText txtLogin;
        private EditText txtPassword;
        private TextInputLayout txtLtLogin;
        private TextInputLayout txtLtPassword;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.layout_authorization);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            loadingLayout = FindViewById<RelativeLayout>(Resource.Id.layout_loading);
            // An empty handler still makes the overlay take taps, so controls underneath can't be
            // used while a request runs.
            loadingLayout.Click += (s, e) => { };
            
            activityLayout = FindViewById<FrameLayout>(Resource.Id.layout_authorization_activity);
            //Скрытие клавиатуры при нажатии в любую область в авторизационном окне кроме элементов управления.
            activityLayout.Click += (s, e) =>
            {
                var view = s as View;
                // The sender is the background layout itself, so its window token is used to hide
                // the keyboard.
                CloseKeyBoard(view);
            };

            imgVisiblePassword = FindViewById<ImageView>(Resource.Id.img_visible_password);
            imgVisiblePassword.Clickable = true;
            imgVisiblePassword.Click += (s, e) => { TogleVisiblePassword(); };

            txtLtLogin = FindViewById<TextInputLayout>(Resource.Id.txt_lt_login);
            txtLogin = FindViewById<EditText>(Resource.Id.txt_login);
            txtLogin.FocusChange += FocusChange;
            txtLtPassword = FindViewById<TextInputLayout>(Resource.Id.txt_lt_password);
            txtPassword = FindViewById<EditText>(Resource.Id.txt_password);
            txtPassword.FocusChange += FocusChange;
            // Runs on every creation of the screen; the result is ignored because
            // OnPermissionsChecked is empty.
            CheckPermissionLocation();
            FindViewById<Button>(Resource.Id.btn_authorization).Click += AuthorizationActivity_Click;
        }

        public override void OnBackPressed()
        {
            if (isHomeBack)
            {
                // A Home intent only moves the app to the background; this activity is not
                // finished.
                var intent = new Intent(Intent.ActionMain);
                intent.AddCategory(Intent.CategoryHome);
                StartActivity(intent);
            }
            else
            {
                isHomeBack = true;
                MainActivity.GetToast(this, "Нажмите снова для выхода");
                //Задержка между первоначальным диалогом о выходе из приложения с целью предотвратить случайное закрытие приложения.
                new Handler().PostDelayed(() => { isHomeBack = false; }, 2000);
            }
        }

        private void CheckPermissionLocation()
        {
            // Each permission is asked for without a rationale, because
            // OnPermissionRationaleShouldBeShown continues the request at once.
            Dexter.WithActivity(this)
                .WithPermissions(Android.Manifest.Permission.AccessCoarseLocation, 
                    Android.Manifest.Permission.AccessFineLocation,
                    Android.Manifest.Permission.Camera,
                    Android.Manifest.Permission.WriteExternalStorage)
                .WithListener(this)
                .WithErrorListener(new ErrorPermissionListener()).Check();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Passes the result to Plugin.Permissions first, so requests made through that plugin
            // get their answers, and then to the base class.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// This is async void, so the try/catch here is the only place a failed request is caught.
        /// </summary>
        private async void AuthorizationActivity_Click(object sender, System.EventArgs e)
        {
            CloseKeyBoard((View)sender);
            loadingLayout.Visibility = ViewStates.Visible;
            try
            {
                // Clears errors left from the previous attempt before checking the fields again.
                txtLtLogin.ErrorEnabled = txtLtPassword.ErrorEnabled = false;
                // Evaluation stops at the first failure, so an empty login is flagged while the
                // password field is not checked.
                if (!IsValidData(txtLtLogin, txtLogin.Text)
                    || !IsValidData(txtLtPassword, txtPassword.Text))
                    return;

                // Each early return still passes through finally, which hides the overlay.
                if (!SplashScreen.IsInternet)
                {
                    MainActivity.GetToast(this, "Нет интернет соединения");
                    return;
                }
                var result = await SplashScreen.ApiClient.User.GetUserInfoAsync(txtLogin.Text, txtPassword.Text);

                switch (result.StatusCod)
                {
                    case HttpStatusCode.OK:
                        // The password is stored as typed, together with the profile that the
                        // server returned.
                        await SplashScreen.Database.User.InserAsync(new User
                        {
                            UserId = result.User.Id,
                            Login = txtLogin.Text,
                            Password = txtPassword.Text,
                            Email = result.User.Email,
                            LastName = result.User.LastName,
                            Name = result.User.FirstName,
                            RoleId = Convert.ToInt32(result.RoleId)
                        });
                        // MainActivity opens on top of this screen; the sign-in screen stays on
                        // the back stack.
                        StartActivity(new Intent(this, typeof(MainActivity)));
                        break;
                    case HttpStatusCode.Unauthorized:
                        MainActivity.GetToast(this, "Неверный логин или пароль");
                        break;
                    // Any status other than OK or Unauthorized is shown as a server error.
                    default:
                        MainActivity.GetToast(this, "Ошибка сервера");
                        break;
                }
            }
            catch 
            {
                // The finally block hides the overlay again, so this line only makes the error
                // case explicit.
                loadingLayout.Visibility = ViewStates.Gone;
                MainActivity.GetToast(this, "Ошибка сервера");
            }
            finally
            {
                loadingLayout.Visibility = ViewStates.Gone;
            }
        }

        private bool IsValidData(TextInputLayout layout, string value)
        {
            const string msg = "Поле не может быть пустым";
            // Only null or "" fail; a value of " " passes this check.
            if (string.IsNullOrEmpty(value))
            {
                layout.ErrorEnabled = true;
                // Setting Error shows the message under the field until the next attempt turns
                // ErrorEnabled off.
                layout.Error = msg;
                return false;
            }
            return true;
        }

        /// <summary>
        /// При потери фокуса скрываем клавиатуру
        /// </summary>
        private void FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            var view = sender as View;
            if (e.HasFocus)
                return;
            // Gaining focus does nothing; the keyboard is hidden only when a field loses focus.
            CloseKeyBoard(view);
        }

        /// <summary>
        /// Отобразить/скрыть пароль
        /// </summary>
        private void TogleVisiblePassword()
        {
            visiblePassword = !visiblePassword;

            imgVisiblePassword.SetImageResource(visiblePassword ? Resource.Mipmap.Item_Show : Resource.Mipmap.Item_Hide);
            // ClassText alone shows plain characters, while adding TextVariationPassword masks
            // them again.
            txtPassword.InputType = visiblePassword ? InputTypes.ClassText : InputTypes.ClassText | InputTypes.TextVariationPassword;
        }

        /// <summary> 
        /// Close the keyboard
        /// </summary>
        private void CloseKeyBoard(View view)
        {
            InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            // NotAlways asks the system to hide the keyboard unless the user opened it explicitly.
            inputManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
        }

        public void OnPermissionRationaleShouldBeShown(IList<PermissionRequest> p0, IPermissionToken token)
        {
            token.ContinuePermissionRequest();
        }

        public void OnPermissionsChecked(MultiplePermissionsReport p0)
        {

        }
    }
}
