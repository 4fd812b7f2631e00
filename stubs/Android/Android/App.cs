// Stand-in for Android.App (Mono.Android): activities and their stack and lifecycle, dialogs,
// services, alarms, notifications and the manifest attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidStub;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        internal ViewGroup Content;
        internal readonly Menu OptionsMenu = new Menu();
        internal bool Resumed;
        internal bool HasMenu;
        internal bool Finishing;
        private bool menuPending;

        public Activity() : base(null)
        {
        }

        public virtual Intent Intent { get; set; }

        public virtual LayoutInflater LayoutInflater
        {
            get { return new LayoutInflater(this); }
        }

        public virtual MenuInflater MenuInflater
        {
            get { return new MenuInflater(); }
        }

        public virtual FragmentManager FragmentManager
        {
            get { return new FragmentManager(); }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public bool IsFinishing
        {
            get { return Finishing; }
        }

        public virtual void SetContentView(int layoutResID)
        {
            Content = new Android.Widget.FrameLayout(this);
            LayoutInflater.Inflate(layoutResID, Content, true);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Content?.Find(id);
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual bool OnPrepareOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public void RunOnUiThread(Action action)
        {
            if (Host.IsMainThread)
                action();
            else
                Host.Post(action);
        }

        /// <summary>Rebuilds the options menu later on the main thread (menu cleared, then OnPrepareOptionsMenu).</summary>
        public virtual void InvalidateOptionsMenu()
        {
            // Unlike Android, OnCreateOptionsMenu is not run again before OnPrepareOptionsMenu,
            // and calls made before the posted rebuild runs count as one.
            if (menuPending)
                return;
            menuPending = true;
            Host.Post(() =>
            {
                menuPending = false;
                if (Finishing)
                    return;
                HasMenu = true;
                OptionsMenu.Items.Clear();
                OnPrepareOptionsMenu(OptionsMenu);
            });
        }

        public virtual void Finish()
        {
            if (Finishing)
                return;
            Finishing = true;
            Host.Post(() =>
            {
                bool wasTop = Host.Top == this;
                if (Resumed)
                    PerformPause();
                lock (Host.Activities)
                    Host.Activities.Remove(this);
                lock (Dialog.Open)
                    Dialog.Open.RemoveAll(d => d.Owner == this);
                OnDestroy();
                if (wasTop && Host.Top != null && !Host.AtHome)
                    Host.Top.PerformResume();
            });
        }

        internal virtual void PerformResume()
        {
            Resumed = true;
            OnResume();
        }

        /// <summary>
        /// Only clears the flag; unlike Android, no OnPause or OnStop callback reaches the
        /// activity, whether here or when it finishes.
        /// </summary>
        internal virtual void PerformPause()
        {
            Resumed = false;
        }

        /// <summary>startActivity: the target activity is created later on the main thread; an intent
        /// for the home screen sends the app to the background.</summary>
        internal static void Start(Intent intent)
        {
            var type = intent.Component;
            // An intent naming no activity class, such as a settings action, opens nothing here
            // and raises no error; Android starts a matching activity or throws
            // ActivityNotFoundException.
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                if (intent.Categories.Contains(Intent.CategoryHome))
                {
                    Host.Post(() =>
                    {
                        if (Host.Top != null && Host.Top.Resumed)
                            Host.Top.PerformPause();
                        Host.AtHome = true;
                    });
                }
                return;
            }
            Host.Post(() => Launch(type, intent));
        }

        internal static void Launch(Type type, Intent intent)
        {
            var previous = Host.Top;
            if (previous != null && previous.Resumed)
                previous.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            lock (Host.Activities)
                Host.Activities.Add(activity);
            Host.AtHome = false;
            activity.OnCreate(null);
            activity.PerformResume();
        }
    }

    public class Application : ContextWrapper
    {
        private Application() : base(null)
        {
        }

        public static Context Context { get; } = new Application();
    }

    public class Service : ContextWrapper
    {
        public Service() : base(null)
        {
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
    }

    public class Dialog : Java.Lang.Object
    {
        internal static readonly List<Dialog> Open = new List<Dialog>();
        internal Context Owner;
        internal View ContentView;
        internal bool Cancelable = true;

        public Dialog(Context context)
        {
            Owner = context;
        }

        /// <summary>
        /// The theme is ignored here.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context)
        {
        }

        /// <summary>
        /// The cancel handler is dropped, so cancelling never calls it here, unlike Android.
        /// </summary>
        protected Dialog(Context context, bool cancelable, EventHandler cancelHandler) : this(context)
        {
            Cancelable = cancelable;
        }

        /// <summary>
        /// The cancel listener is dropped as well.
        /// </summary>
        protected Dialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : this(context)
        {
            Cancelable = cancelable;
        }

        protected Dialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public event EventHandler DismissEvent;

        internal virtual string Title
        {
            get { return ""; }
        }

        /// <summary>The visible texts of the content view, but the buttons'.</summary>
        internal virtual string Message
        {
            get
            {
                var texts = new List<string>();
                ContentView?.Walk(v =>
                {
                    if (v is Android.Widget.TextView t && !(v is Android.Widget.Button) && t.Text.Length > 0)
                        texts.Add(t.Text);
                });
                return string.Join(" ", texts);
            }
        }

        /// <summary>Button texts and what pressing them does.</summary>
        internal virtual List<(string Role, string Text, Action Press)> Buttons
        {
            get
            {
                var buttons = new List<(string, string, Action)>();
                ContentView?.Walk(v =>
                {
                    if (v is Android.Widget.Button b)
                        buttons.Add(("", b.Text, () => b.PerformClick()));
                });
                return buttons;
            }
        }

        /// <summary>Title, message and button texts, as the screen listing shows them.</summary>
        internal string Describe()
        {
            return string.Join(" | ", new[] { Title, Message }.Concat(Buttons.Select(b => b.Text)));
        }

        public virtual void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public virtual void SetContentView(View view)
        {
            ContentView = view;
        }

        public virtual void Show()
        {
            lock (Open)
            {
                if (Open.Contains(this))
                    return;
                Open.Add(this);
            }
            Host.Out.WriteLine("DIALOG: " + Describe());
        }

        public virtual void Dismiss()
        {
            bool removed;
            lock (Open)
                removed = Open.Remove(this);
            if (removed)
                DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Back only dismisses here; Android cancels, which calls any cancel listener before
        /// dismissing.
        /// </summary>
        public virtual void OnBackPressed()
        {
            if (Cancelable)
                Dismiss();
        }
    }

    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Permission { get; set; }
    }

    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        internal string[] Actions { get; }
    }

    public enum AlarmType
    {
        RtcWakeup = 0
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        internal Context Context;
        internal int RequestCode;
        internal Intent Intent;

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Context = context, RequestCode = requestCode, Intent = intent };
        }

        /// <summary>
        /// Only request code, class and action tell pending intents apart here; Android also
        /// compares data, type and categories.
        /// </summary>
        internal string Key
        {
            get { return RequestCode + "|" + Intent.Component?.FullName + "|" + Intent.Action; }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728
    }

    /// <summary>Fires the pending broadcast when its wall-clock time (Unix ms) comes; a new alarm for
    /// the same pending intent replaces the old one.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        private static readonly Dictionary<string, object> alarms = new Dictionary<string, object>();

        /// <summary>
        /// The alarm type is ignored, so no wake-up is modelled; only the time and the pending
        /// intent's key matter.
        /// </summary>
        public virtual void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            var alarm = new object();
            lock (alarms)
                alarms[operation.Key] = alarm;
            Host.PostDelayed(() =>
            {
                lock (alarms)
                {
                    if (!alarms.TryGetValue(operation.Key, out var current) || current != alarm)
                        return;
                    alarms.Remove(operation.Key);
                }
                operation.Context.SendBroadcast(operation.Intent);
            }, triggerAtMillis - DateTimeOffset.Now.ToUnixTimeMilliseconds());
        }
    }

    public class Notification : Java.Lang.Object
    {
        public const string CategoryService = "service";
        internal string Title;
        internal string Text;
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The id, name and importance are dropped here.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
        }

        public NotificationVisibility LockscreenVisibility { get; set; }
        public int LightColor { get; set; }
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    public enum NotificationPriority
    {
        Min = -2
    }

    public enum NotificationVisibility
    {
        Private = 0,
        Public = 1
    }

    /// <summary>Prints each notification as it is posted.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public virtual void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        /// <summary>
        /// The id is ignored, so a second post with the same id prints again rather than replacing
        /// the first, as it would on Android.
        /// </summary>
        public virtual void Notify(int id, Notification notification)
        {
            Host.Out.WriteLine("NOTIFY: " + notification.Title + " | " + notification.Text);
        }

        /// <summary>
        /// Does nothing here; Android removes the shown notification with this id.
        /// </summary>
        public virtual void Cancel(int id)
        {
        }
    }
}
