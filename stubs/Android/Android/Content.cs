// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res (Mono.Android): contexts,
// intents, broadcasts and receivers, the package manager and string resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using AndroidStub;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";

        internal static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Registered = new List<(BroadcastReceiver, IntentFilter)>();

        public virtual ContentResolver ContentResolver
        {
            get { return new ContentResolver(); }
        }

        public virtual Context ApplicationContext
        {
            get { return Application.Context; }
        }

        public virtual PackageManager PackageManager
        {
            get { return new PackageManager(); }
        }

        public virtual Android.Content.Res.Resources Resources
        {
            get { return new Android.Content.Res.Resources(); }
        }

        public virtual string PackageName
        {
            get { return (string)PackageManager.Manifest.Attribute("package"); }
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case AlarmService: return new AlarmManager();
                case NotificationService: return new NotificationManager();
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                default: return null;
            }
        }

        /// <summary>
        /// Returns null and delivers nothing on registering here; Android returns and delivers a
        /// matching sticky broadcast.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Registered)
                Registered.Add((receiver, filter));
            return null;
        }

        /// <summary>
        /// A receiver that is not registered is ignored here; Android throws
        /// IllegalArgumentException.
        /// </summary>
        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Registered)
                Registered.RemoveAll(r => r.Receiver == receiver);
        }

        /// <summary>Delivers on the main thread to the intent's receiver class, or by action to the
        /// receivers declared with [BroadcastReceiver]+[IntentFilter] and those registered at run time.</summary>
        public virtual void SendBroadcast(Intent intent)
        {
            var targets = new List<BroadcastReceiver>();
            if (intent.Component != null)
            {
                if (typeof(BroadcastReceiver).IsAssignableFrom(intent.Component))
                    targets.Add((BroadcastReceiver)Activator.CreateInstance(intent.Component));
            }
            else
            {
                // Every declared receiver with a matching action is created and called, whereas
                // Android 8 and later keeps most implicit broadcasts from receivers declared in
                // the manifest.
                foreach (var type in Host.AppAssembly.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    if (type.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                        && type.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)))
                        targets.Add((BroadcastReceiver)Activator.CreateInstance(type));
                }
                lock (Registered)
                    targets.AddRange(Registered.Where(r => r.Filter.Action == intent.Action).Select(r => r.Receiver));
            }
            foreach (var receiver in targets)
                Host.Post(() => receiver.OnReceive(this, intent));
        }

        public virtual void StartActivity(Intent intent)
        {
            Activity.Start(intent);
        }
    }

    public class ContextWrapper : Context
    {
        /// <summary>
        /// The base context is dropped, so calls use Context's own members here rather than being
        /// forwarded as on Android.
        /// </summary>
        public ContextWrapper(Context context)
        {
        }
    }

    public class ContentResolver : Java.Lang.Object
    {
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            // Reads the URI's path as a local file instead of asking a content provider.
            return File.OpenRead(uri.Path);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryHome = "android.intent.category.HOME";

        internal Type Component;
        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();
        internal readonly List<string> Categories = new List<string>();

        public Intent()
        {
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public virtual string Action { get; private set; }

        public virtual Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public virtual Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public virtual Intent PutExtra(string name, bool value)
        {
            Extras[name] = value;
            return this;
        }

        public virtual Intent PutExtra(string name, int value)
        {
            Extras[name] = value;
            return this;
        }

        public virtual Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }

        public virtual Intent PutExtra(string name, string[] value)
        {
            Extras[name] = value;
            return this;
        }

        public virtual int GetIntExtra(string name, int defaultValue)
        {
            return Extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        }

        public virtual string GetStringExtra(string name)
        {
            return Extras.TryGetValue(name, out var v) ? v as string : null;
        }

        public virtual string[] GetStringArrayExtra(string name)
        {
            return Extras.TryGetValue(name, out var v) ? v as string[] : null;
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal string Action;

        public IntentFilter(string action)
        {
            Action = action;
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public interface IDialogInterface
    {
    }

    public interface IDialogInterfaceOnCancelListener
    {
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 16,
        KeyboardHidden = 32,
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum Permission
    {
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>Properties/AndroidManifest.xml copied beside the app.</summary>
        internal static XElement Manifest
        {
            get { return XDocument.Load(Path.Combine(Path.GetDirectoryName(Host.AppAssembly.Location), "Properties", "AndroidManifest.xml")).Root; }
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // Package name and flags are ignored; Android throws NameNotFoundException for an
            // unknown package.
            return new PackageInfo { VersionName = (string)Manifest.Attribute(AndroidStub.Res.AndroidNs + "versionName") };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public virtual string GetString(int id)
        {
            return AndroidStub.Res.String(id);
        }

        public virtual Android.Util.DisplayMetrics DisplayMetrics
        {
            get { return new Android.Util.DisplayMetrics(); }
        }
    }
}
