/*
 * Shows a full-screen photo viewer that takes an array of photo strings and a start index from
 * intent extras, pages through them with a "n из total" toolbar title, and fades the background in
 * on entry. The app bar is toggled by taps on a photo and hidden automatically by a five-second
 * timer. The tap handler, the page-change handler and the timer callback share isVisibleToolBar
 * and the timer.
 */
using System;
using System.Timers;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics.Drawables;
using Android.Animation;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.View.Animation;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using CareerPortal.Droid.Framework.Helpers;
using MapCheck.Droid.Adapters;
using MapCheck.Droid.Views;

namespace MapCheck.Droid.Activitys
{
    [Activity(Label = "SlidePhotosActivity", Theme = "@style/Theme.DesignDemo",
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SlidePhotosActivity : AppCompatActivity, ValueAnimator.IAnimatorUpdateListener
    {
        private ViewGroup rootLayout;

        /// <summary>
        /// Started in OnCreate, so the app bar hides five seconds after opening. isVisibleToolBar
        /// starts false even though the bar is visible on entry, so page swipes before the first
        /// tap do not postpone that first hide.
        /// </summary>
        private readonly Timer timer = new Timer(5000);
        bool isVisibleToolBar;
        string[] items;
        int index;
        SlidePhotoPageAdapter pageAdapter;
        Drawable activityBackgroundDrawable;

        private AppBarLayout appBar;
        private PhotoViewPager viewPager;
        private Android.Support.V7.Widget.Toolbar toolBar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_slide_photos);

            // The index defaults to 0; SetTitlePhoto reads items.Length, so the photo array extra
            // must be present.
            index = Intent.GetIntExtra("IntentItemIndex", 0);
            items = Intent.GetStringArrayExtra("IntentSlidePhotos");

            rootLayout = FindViewById<ViewGroup>(Resource.Id.rootLayoutActivity);
            appBar = FindViewById<AppBarLayout>(Resource.Id.appbar);
            toolBar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            SetTitlePhoto(index);

            SetSupportActionBar(toolBar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.action_back_pink);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            viewPager = FindViewById<PhotoViewPager>(Resource.Id.viewPage);
            pageAdapter = new SlidePhotoPageAdapter(this, items);
            viewPager.Adapter = pageAdapter;
            viewPager.SetCurrentItem(index, false);
            viewPager.PageSelected += ViewPager_PageSelected;
            pageAdapter.PhotoTapEvent += PageAdapter_PhotoTapEvent;
            AnimateDimmingOnEntry();

            // Elapsed fires on a thread-pool thread; HandleTimer moves the UI work onto the UI
            // thread.
            timer.Elapsed += async (sender,e) => { await HandleTimer(); }; timer.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Disposing the timer stops any further Elapsed callbacks after the activity is gone.
            timer.Dispose();
        }

        void AnimateDimmingOnEntry()
        {
            // Mutate gives this view its own drawable state, so changing its alpha does not affect
            // other views that share the same background resource.
            activityBackgroundDrawable = rootLayout.Background.Mutate();
            rootLayout.Background = activityBackgroundDrawable;

            ValueAnimator valueAnimator = ValueAnimator.OfFloat(1.0f, 0.0f);
            valueAnimator.SetDuration(200);
            valueAnimator.SetInterpolator(new FastOutSlowInInterpolator());
            valueAnimator.AddUpdateListener(this);
            valueAnimator.Start();
        }

        public void UpdateBackgroundDimmingAlpha(float transparencyFactor)
        {
            // Maps an animated factor f to alpha (1 − min(1, 2f)) × 255: f = 1 or 0.5 gives 0,
            // 0.25 gives 127 and 0 gives 255. The background therefore stays clear for the first
            // half of the 200 ms animation and then fades to opaque.
            float realAlpha = 1.0f - Math.Min(1, transparencyFactor * 2);
            activityBackgroundDrawable.Alpha = (int)(realAlpha * 255);
        }

        public void FinishInMillis(long millis)
        {
            rootLayout.PostDelayed(() =>
            {
                Finish();
            }, millis);
        }

        void ViewPager_PageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            // Changing page restarts the five-second countdown while the bar is showing, and
            // updates the title.
            ResetTimer(timer);
            SetTitlePhoto(e.Position);
        }

        Task HandleTimer()
        {
            return Task.Run(() =>
            {
                RunOnUiThread(() =>
                {
                    // Hides the bar on the UI thread. The timer is then stopped, so each showing
                    // of the bar is hidden only once.
                    isVisibleToolBar = false;
                    FadeOutAnimation(appBar);                    
                });

                timer.Stop();
            });
        }

        void ResetTimer(Timer timer)
        {
            if (!isVisibleToolBar)
                return;

            timer.Stop();
            timer.Start();
        }

        async void PageAdapter_PhotoTapEvent(object sender, EventArgs e)
        {
            // A tap toggles the bar: if it is visible it hides at once; otherwise it fades in and
            // a new five-second countdown starts.
            if (isVisibleToolBar)
            {
                await HandleTimer();
            }
            else
            {
                isVisibleToolBar = true;
                FadeInAnimation(appBar);                
                timer.Start();
            }
        }

        private void FadeInAnimation(View view)
        {
            AnimationHelper.AnimateFadeIn(view, this, (s, e) => { view.Visibility = ViewStates.Visible; });
        }

        private void FadeOutAnimation(View view)
        {
            // Gone rather than Invisible, so the hidden bar takes no layout space.
            AnimationHelper.AnimateFadeOut(view, this, (s, e) => { view.Visibility = ViewStates.Gone; });
        }

        private void SetTitlePhoto(int position)
        {
            // Positions are zero-based, so position 0 of 5 photos shows "1 из 5".
            string title = (position + 1).ToString() + " из " + items.Length.ToString();
            toolBar.Title = title;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            switch (id)
            {
                case Android.Resource.Id.Home:
                    // The up arrow behaves like Back.
                    OnBackPressed();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public void OnAnimationUpdate(ValueAnimator animation)
        {
            // Called on each frame of the entry animation with the current factor between 1 and 0.
            UpdateBackgroundDimmingAlpha((float)animation.AnimatedValue);
        }
    }
}
