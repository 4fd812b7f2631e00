/*
 * Launcher activity that decides where the app starts and holds static state shared by other
 * screens: a lazily opened database, the current user and the API client. Assigning User also
 * pushes its login and password into the ApiClient, so the local user and the API credentials
 * change together. OnCreate subscribes to user changes, adds default settings that are missing,
 * and then ChooseActivity loads the stored user. With no stored user it opens authorization.
 * Otherwise, when online, it checks the credentials with the server before opening the main
 * screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using System;
using MapCheck.Core.Framework;
using MapCheck.Core.Framework.Api;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Core.Framework.Database.DAL;
using MapCheck.Core.Framework.DomainModel;
using MapCheck.Droid.Framework.Helpers;
using Plugin.Connectivity;

namespace MapCheck.Droid.Activitys
{
    [Activity(Label = "@string/app_name", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Keyboard, MainLauncher = true, Theme = "@style/Theme.Splash", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SplashScreen : AppCompatActivity
    {
        #region Objects
        /// <summary>
        /// Reads the live connectivity state on every access; nothing is cached.
        /// </summary>
        public static bool IsInternet { get { return Plugin.Connectivity.CrossConnectivity.Current.IsConnected; } }
        /// <summary>
        /// False when no user is set; otherwise true for either of the two roles.
        /// </summary>
        public static bool IsInspector { get { return User != null && (User.RoleId == (int)RoleType.Inspector || User.RoleId == (int)RoleType.Implementer); } }

        private static Database database;
        public static Database Database
        {
            get
            {
                // The first access creates the database and stores it; later accesses return that
                // same instance.
                if (database != null)
                    return database;

                string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                string dbPath = System.IO.Path.Combine(folder, "mep_check.db3");

                database = new Database(dbPath);

                return database;
            }
        }

        private static User user;
        public static User User
        {
            get { return user; }
            set
            {
                user = value;
                // Clearing the user passes null login and password to the client.
                ApiClient.SetUser(user?.Login, user?.Password);
            }
        }

        public static ApiClient ApiClient = new ApiClient();

        #region Settings
        /// <summary>
        /// Each of these properties runs a fresh database lookup by key on every access.
        /// </summary>
        public static Setting SettingDateUpdate { get { return Database.Setting.Get("SettingDateUpdated"); } }
        public static Setting SettingLoadUpdate { get { return Database.Setting.Get("SettingLoadUpdated"); } }
        public static Setting SettingDateSend { get { return Database.Setting.Get("SettingDateSend"); } }
        public static Setting SettingLoadSend { get { return Database.Setting.Get("SettingLoadSend"); } }
        public static Setting SettingFirstStart { get { return Database.Setting.Get("SettingFirstStart"); } }
        #endregion

        #endregion

        #region Overriden Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The handler is static, so every user change reported by the database layer updates
            // User and therefore the ApiClient credentials.
            Database.User.UserChanged += Database_UserChanged;
            // Neither call is awaited, so OnCreate returns once each reaches its first await.
            InitSetting();
            ChooseActivity();
        }
        
        #endregion

        #region Private

        private async void InitSetting()
        {
            // Stored as the text form of false.
            await SetStandartSetting("SettingLoadUpdated", false.ToString());
            await SetStandartSetting("SettingLoadSend", false.ToString());
        }

        private async System.Threading.Tasks.Task SetStandartSetting(string key, string value)
        {
            await System.Threading.Tasks.Task.Run(async () =>
            {
                var set = await Database.Setting.GetAsync(key);
                // Only a missing key is written, so values already saved survive later launches.
                if (set == null)
                {
                    await Database.Setting.InsertOrReplaceAsync(key, value);
                }
            });
        }

        private static void Database_UserChanged(object sender, User user)
        {
            User = user;
        }

        private async void ChooseActivity()
        {
            // Setting User here loads the stored credentials into the ApiClient before the server
            // check below.
            User = await Database.User.GetAsync();

            Intent intent = new Intent();
            if (User == null)
                intent = new Intent(this, typeof(AuthorizationActivity));
            else
            {
                if (IsInternet)
                {
                    try
                    {
                        // The stored login and password are sent to get the current profile and
                        // role.
                        var info = await ApiClient.User.GetUserInfoAsync(User.Login, User.Password);

                        switch (info.StatusCod)
                        {
                            case System.Net.HttpStatusCode.OK:
                            {
                                // The local row id and the credentials are kept, while name,
                                // email, server id and role are refreshed from the response;
                                // RoleId must convert to an int.
                                await Database.User.UpdateAsync(new User
                                {
                                    Id = User.Id,
                                    UserId = info.User.Id,
                                    Login = User.Login,
                                    Password = User.Password,
                                    Email = info.User.Email,
                                    LastName = info.User.LastName,
                                    Name = info.User.FirstName,
                                    RoleId = Convert.ToInt32(info.RoleId)
                                });
                                intent = new Intent(this, typeof(MainActivity));
                                break;
                            }
                            // A 401 means the stored credentials were rejected, so the local user
                            // and the date of the full download are deleted before returning to login.
                            case System.Net.HttpStatusCode.Unauthorized:
                            {
                                await Database.User.RemoveAsync();
                                await Database.Setting.RemoveAsync("SettingDateUpdated");
                                intent = new Intent(this, typeof(AuthorizationActivity));
                                break;
                            }
                            // Any other status still opens the main screen with the stored user.
                            default:
                            {
                                intent = new Intent(this, typeof(MainActivity));
                                break;
                            }
                        }
                    }
                    catch
                    {
                        // A failed request, for example a network error, also falls through to the
                        // main screen rather than blocking start-up.
                        intent = new Intent(this, typeof(MainActivity));
                    }
                }
                else
                {
                    // Offline, the stored user is used without checking it.
                    intent = new Intent(this, typeof(MainActivity));
                }
            }
            // A default Intent is never started, because every branch above replaces it.
            StartActivity(intent);
        }

        #endregion
    }
}
