// Stand-in for Plugin.CurrentActivity: the current activity is the top of the stand-in's stack.
using Android.App;
using Android.OS;
using AndroidStub;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; }

        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new TopActivity();

        class TopActivity : ICurrentActivity
        {
            public Activity Activity => Host.Top;

            public void Init(Activity activity, Bundle bundle)
            {
            }
        }
    }
}
