// Stand-in for the Android support library v4 (Xamarin.Android.Support.v4 / Fragment / Compat /
// ViewPager / DrawerLayout / SwipeRefreshLayout): fragments and their transactions, pagers,
// the drawer, pull-to-refresh, JobIntentService and notification builders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidStub;

namespace Android.Support.V4.App
{
    using View = global::Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        internal FragmentActivity Owner;
        internal View View;
        internal bool Hidden;

        public FragmentActivity Activity
        {
            get { return Owner; }
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void StartActivity(Intent intent)
        {
            Owner.StartActivity(intent);
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        private FragmentManager manager;

        public virtual FragmentManager SupportFragmentManager
        {
            get { return manager ?? (manager = new FragmentManager { Activity = this }); }
        }

        internal override void PerformResume()
        {
            base.PerformResume();
            foreach (var f in SupportFragmentManager.Added.Where(f => f.View != null).ToList())
                f.OnResume();
        }

        internal override void PerformPause()
        {
            foreach (var f in SupportFragmentManager.Added.Where(f => f.View != null).ToList())
                f.OnPause();
            base.PerformPause();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentActivity Activity;
        internal readonly List<Fragment> Added = new List<Fragment>();

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        /// <summary>Attaches the fragment, creates its view into the container and resumes it with the activity.</summary>
        internal void Attach(Fragment fragment, ViewGroup container)
        {
            fragment.Owner = Activity;
            // Android throws IllegalStateException when an added fragment is added again; here the
            // repeat is not an error and the steps below still run.
            if (!Added.Contains(fragment))
                Added.Add(fragment);
            if (fragment.View == null)
                fragment.View = fragment.OnCreateView(Activity.LayoutInflater, container, null);
            if (fragment.View != null)
            {
                if (fragment.Hidden)
                    fragment.View.Visibility = ViewStates.Gone;
                container?.AddView(fragment.View);
            }
            if (Activity.Resumed)
                fragment.OnResume();
        }
    }

    /// <summary>Runs its operations in order on the main thread after commit.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<Action> ops = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            // The tag is not stored here, so nothing can find the fragment by it, as Android's
            // FindFragmentByTag can.
            ops.Add(() =>
            {
                var container = manager.Activity.FindViewById<ViewGroup>(containerViewId);
                if (container == null)
                    throw new ArgumentException("No view found for id " + Res.Name(containerViewId));
                manager.Attach(fragment, container);
            });
            return this;
        }

        public FragmentTransaction Hide(Fragment fragment)
        {
            ops.Add(() => SetHidden(fragment, true));
            return this;
        }

        public FragmentTransaction Show(Fragment fragment)
        {
            ops.Add(() => SetHidden(fragment, false));
            return this;
        }

        private static void SetHidden(Fragment fragment, bool hidden)
        {
            fragment.Hidden = hidden;
            if (fragment.View != null)
                fragment.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            // Ignored here; on Android the transaction goes on the back stack and Back reverses
            // it.
            return this;
        }

        public int CommitAllowingStateLoss()
        {
            var run = ops.ToList();
            Host.Post(() =>
            {
                if (manager.Activity.Finishing)
                    return;
                foreach (var op in run)
                    op();
            });
            // Always 0 here; Android returns the back stack entry id after AddToBackStack, else a
            // negative number.
            return 0;
        }
    }

    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        private readonly FragmentManager manager;
        private readonly Dictionary<int, Fragment> made = new Dictionary<int, Fragment>();

        public FragmentPagerAdapter(FragmentManager fm)
        {
            manager = fm;
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (!made.TryGetValue(position, out var fragment))
                made[position] = fragment = GetItem(position);
            if (fragment.View?.ParentGroup != null)
                return fragment;
            if (fragment.View != null)
                container.AddView(fragment.View);
            else
                manager.Attach(fragment, container);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            container.RemoveView(((Fragment)objectValue).View);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object objectValue)
        {
            return ((Fragment)objectValue).View == view;
        }
    }

    /// <summary>One worker per service class: OnCreate, OnHandleWork for each queued intent on a
    /// background thread, OnDestroy when the queue is empty.</summary>
    public abstract class JobIntentService : Android.App.Service
    {
        private static readonly Dictionary<Type, Queue<Intent>> queues = new Dictionary<Type, Queue<Intent>>();

        protected abstract void OnHandleWork(Intent intent);

        public static void EnqueueWork(Context context, Java.Lang.Class cls, int jobId, Intent work)
        {
            // The jobId is not used here; Android schedules the work under that id.
            var type = cls.Type;
            lock (queues)
            {
                if (queues.TryGetValue(type, out var queue))
                {
                    queue.Enqueue(work);
                    return;
                }
                queues[type] = new Queue<Intent>(new[] { work });
            }
            new Thread(() => Work(type)) { IsBackground = true, Name = type.Name }.Start();
        }

        private static void Work(Type type)
        {
            // OnCreate and OnDestroy run on the main thread, the work on this one (as Android's).
            JobIntentService service = null;
            Host.Run(() => Host.Invoke(() =>
            {
                service = (JobIntentService)Activator.CreateInstance(type);
                service.OnCreate();
            }));
            while (true)
            {
                Intent next;
                lock (queues)
                {
                    var queue = queues[type];
                    if (queue.Count == 0 || Host.Stopped || service == null)
                    {
                        queues.Remove(type);
                        break;
                    }
                    next = queue.Dequeue();
                }
                // Host.Run catches an exception from OnHandleWork and the loop takes the next
                // intent; on Android such an exception ends the app.
                Host.Run(() => service.OnHandleWork(next));
            }
            if (service != null && !Host.Stopped)
                Host.Run(() => Host.Invoke(service.OnDestroy));
        }
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            private string title;
            private string text;

            /// <summary>
            /// Context and channel id are ignored, and of the setters only title and text are kept,
            /// so the Notification from Build carries just those two.
            /// </summary>
            public Builder(Context context, string channelId)
            {
            }

            public Builder SetContentTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                this.text = text;
                return this;
            }

            public virtual Android.App.Notification Build()
            {
                return new Android.App.Notification { Title = title, Text = text };
            }

            public virtual Builder SetCategory(string category)
            {
                return this;
            }

            public virtual Builder SetColor(int argb)
            {
                return this;
            }

            public virtual Builder SetOngoing(bool ongoing)
            {
                return this;
            }

            public virtual Builder SetPriority(int pri)
            {
                return this;
            }

            public virtual Builder SetProgress(int max, int progress, bool indeterminate)
            {
                return this;
            }

            public virtual Builder SetSmallIcon(int icon)
            {
                return this;
            }

            public virtual Builder SetVisibility(int visibility)
            {
                return this;
            }
        }
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>Colours show nowhere on this device (the app only tints notifications).</summary>
        public static int GetColor(Context context, int id)
        {
            // An unknown id also gives 0 here, where Android throws Resources.NotFoundException.
            return 0;
        }

        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id)
        {
            // The resource file is always decoded as a bitmap; Android also inflates XML drawables
            // such as shapes and vectors.
            return new Android.Graphics.Drawables.BitmapDrawable(Android.Graphics.BitmapFactory.DecodeFile(Res.FilePath(id), null));
        }
    }

    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // As Android: only an authority the manifest declares has a provider.
            if (!Android.Content.PM.PackageManager.Manifest.Descendants("provider").Any(p => (string)p.Attribute(Res.AndroidNs + "authorities") == authority))
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            // Android returns a content URI built from the authority and the provider's path
            // configuration; here the URI only carries the file path.
            return new Android.Net.Uri { Path = file.Path };
        }
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public abstract bool IsViewFromObject(global::Android.Views.View view, Java.Lang.Object objectValue);

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return null;
        }

        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

        public abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue);
    }

    /// <summary>Keeps the current page and its neighbours instantiated; shows the current one.</summary>
    public class ViewPager : ViewGroup
    {
        private PagerAdapter adapter;
        private readonly Dictionary<int, Java.Lang.Object> pages = new Dictionary<int, Java.Lang.Object>();
        private bool pending;
        internal int Current;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(null)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public virtual PagerAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                pages.Clear();
                Current = 0;
                Populate();
            }
        }

        public virtual void SetCurrentItem(int item, bool smoothScroll)
        {
            // An out-of-range item is ignored here; Android clamps it to the first or last page.
            if (adapter == null || item < 0 || item >= adapter.Count || item == Current)
                return;
            Current = item;
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            Populate();
        }

        private void Populate()
        {
            if (pending)
                return;
            pending = true;
            Host.Post(() =>
            {
                pending = false;
                if (adapter == null)
                    return;
                foreach (var p in pages.Keys.Where(p => Math.Abs(p - Current) > 1).ToList())
                {
                    adapter.DestroyItem(this, p, pages[p]);
                    pages.Remove(p);
                }
                for (int p = Math.Max(0, Current - 1); p <= Math.Min(adapter.Count - 1, Current + 1); p++)
                {
                    if (!pages.ContainsKey(p))
                        pages[p] = adapter.InstantiateItem(this, p);
                }
            });
        }

        internal override IEnumerable<global::Android.Views.View> Shown
        {
            get
            {
                if (adapter == null || !pages.TryGetValue(Current, out var page))
                    return Enumerable.Empty<global::Android.Views.View>();
                return Children.Where(c => adapter.IsViewFromObject(c, page)).ToList();
            }
        }

        internal string Title(int position)
        {
            return adapter?.GetPageTitleFormatted(position)?.ToString() ?? (position + 1).ToString();
        }

        internal int Count
        {
            get { return adapter?.Count ?? 0; }
        }

        internal override string Describe()
        {
            return "(page " + (Current + 1) + " of " + Count + ")";
        }

        public class PageSelectedEventArgs : EventArgs
        {
            internal PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }
}

namespace Android.Support.V4.View.Animation
{
    public class FastOutSlowInInterpolator : Java.Lang.Object, Android.Animation.ITimeInterpolator
    {
    }
}

namespace Android.Support.V4.Widget
{
    public sealed class GravityCompat : Java.Lang.Object
    {
        public const int Start = 8388611;
    }

    /// <summary>A child with layout_gravity start is the drawer, shown only while open.</summary>
    public class DrawerLayout : ViewGroup
    {
        internal bool Open;

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual void OpenDrawer(int gravity)
        {
            // The gravity is ignored and nothing checks that a drawer child exists; Android opens
            // the drawer on that side and throws if there is none.
            Open = true;
        }

        public virtual void CloseDrawers()
        {
            Open = false;
        }

        internal override IEnumerable<global::Android.Views.View> Shown
        {
            get { return Children.Where(c => Open || c.LayoutGravity != "start"); }
        }

        internal override string Describe()
        {
            return Open ? "(drawer open)" : "";
        }
    }

    public class SwipeRefreshLayout : ViewGroup
    {
        private IOnRefreshListener listener;

        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual bool Refreshing { get; set; }

        public virtual void SetColorSchemeResources(params int[] colorResIds)
        {
        }

        public virtual void SetOnRefreshListener(IOnRefreshListener listener)
        {
            this.listener = listener;
        }

        /// <summary>The user pulls the list down.</summary>
        internal override bool PerformClick()
        {
            if (!Enabled || listener == null)
                return false;
            Refreshing = true;
            listener.OnRefresh();
            return true;
        }

        internal override string Describe()
        {
            return Refreshing ? "(refreshing)" : "";
        }

        public interface IOnRefreshListener
        {
            void OnRefresh();
        }
    }
}
