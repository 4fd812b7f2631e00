// Stand-in for the Android-only part of Xamarin.Essentials: Platform, with the two members the app
// calls (the rest of Essentials is the real netstandard package).
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
