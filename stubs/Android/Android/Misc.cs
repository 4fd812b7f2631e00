// Stand-in for the small parts of Mono.Android the app calls: Android.Animation, Android.OS,
// Android.Net, Android.Provider, Android.Runtime, Android.Text, Android.Util, Android.Manifest,
// Android.Resource and the global GeneratedEnumAttribute.
using System;
using AndroidStub;

public sealed class GeneratedEnumAttribute : Attribute
{
}

namespace Android
{
    public sealed class Manifest : Java.Lang.Object
    {
        public sealed class Permission : Java.Lang.Object
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    public sealed class Resource : Java.Lang.Object
    {
        public sealed class Id : Java.Lang.Object
        {
            public const int Home = 16908332;
        }

        public sealed class Layout : Java.Lang.Object
        {
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator
    {
    }

    /// <summary>Runs at once: listeners get the end value on the main thread.</summary>
    public class ValueAnimator : Java.Lang.Object
    {
        private float[] values;
        private IAnimatorUpdateListener listener;

        public static ValueAnimator OfFloat(params float[] values)
        {
            return new ValueAnimator { values = values, AnimatedValue = new Java.Lang.Object(values[0]) };
        }

        public virtual Java.Lang.Object AnimatedValue { get; private set; }

        public virtual ValueAnimator SetDuration(long duration)
        {
            return this;
        }

        /// <summary>
        /// Keeps only the last listener; Android calls every added listener.
        /// </summary>
        public virtual void AddUpdateListener(IAnimatorUpdateListener listener)
        {
            this.listener = listener;
        }

        public virtual void SetInterpolator(ITimeInterpolator value)
        {
        }

        public virtual void Start()
        {
            Host.Post(() =>
            {
                AnimatedValue = new Java.Lang.Object(values[values.Length - 1]);
                listener?.OnAnimationUpdate(this);
            });
        }

        public interface IAnimatorUpdateListener
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }
    }
}

namespace Android.OS
{
    public interface IBinder
    {
    }

    public sealed class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        P = 28
    }

    public class Build : Java.Lang.Object
    {
        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt
            {
                // Fixed at P here; Android reports the running device's version.
                get { return BuildVersionCodes.P; }
            }
        }
    }

    /// <summary>Posts to the main thread.</summary>
    public class Handler : Java.Lang.Object
    {
        public bool PostDelayed(Action action, long delayMillis)
        {
            Host.PostDelayed(action, delayMillis);
            return true;
        }
    }

    public sealed class SystemClock : Java.Lang.Object
    {
        public static long ElapsedRealtime()
        {
            return Environment.TickCount64;
        }
    }
}

namespace Android.Net
{
    /// <summary>Connected unless DEVICE_OFFLINE=1.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        public virtual NetworkInfo ActiveNetworkInfo
        {
            // Never null here; Android gives null when no network is active, so offline shows only
            // through IsConnected.
            get { return new NetworkInfo(); }
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public virtual bool IsConnected
        {
            get { return Environment.GetEnvironmentVariable("DEVICE_OFFLINE") != "1"; }
        }
    }

    /// <summary>A file's URI, as FileProvider gives it.</summary>
    public class Uri : Java.Lang.Object
    {
        internal string Path;
    }
}

namespace Android.Provider
{
    public sealed class MediaStore : Java.Lang.Object
    {
    }

    public sealed class Settings : Java.Lang.Object
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    /// <summary>Names the app's Resource class; the host finds the app by it.</summary>
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.Text
{
    public interface INoCopySpan
    {
    }

    public interface IEditable : Java.Lang.ICharSequence
    {
    }

    public interface ITextWatcher : INoCopySpan
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        TextVariationPassword = 128
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 2 here; Android reports the screen's own density, such as 1 for mdpi or 3 for
        /// xxhdpi.
        /// </summary>
        public float Density { get; } = 2.0f;
    }
}
