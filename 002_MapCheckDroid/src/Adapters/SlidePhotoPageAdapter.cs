/*
 * Feeds a ViewPager with one zoomable photo page for each string in the items array. A string
 * containing "http" is loaded as a URL with the current user's login and password, and any other
 * string is read as a local file path into a bitmap. Each page's PhotoView forwards taps through
 * PhotoTapEvent. Each page also gets a gesture listener whose callbacks let the owning
 * SlidePhotosActivity dim its background while the photo is dragged and finish after a flick.
 * Pages are inflated in InstantiateItem, matched back by reference in IsViewFromObject and removed
 * in DestroyItem.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AppCenter.Crashes;
using Plugin.Media;
using Android.Content;
using Android.Views;
using Android.Support.V4.View;
using ImageViews.Photo;
using MapCheck.Droid.Views.ImageViewer;
using MapCheck.Droid.Activitys;
using MapCheck.Droid.Framework.Helpers;
using MapCheck.Droid.Framework.Helpers.ImageAsync;
using static Android.Provider.MediaStore;

namespace MapCheck.Droid.Adapters
{
    public class SlidePhotoPageAdapter : PagerAdapter
    {
        /// <summary>
        /// The owning activity supplies the layout inflater and the context for local bitmaps, and
        /// it receives the dismiss and dimming callbacks.
        /// </summary>
        private SlidePhotosActivity context;
        private string[] items;

        /// <summary>
        /// Starts as an empty delegate, so the Invoke in ImageView_PhotoTap needs no null check
        /// when nobody has subscribed.
        /// </summary>
        public event EventHandler PhotoTapEvent = delegate { };

        public SlidePhotoPageAdapter(SlidePhotosActivity context, string[] items)
        {
            this.context = context;
            this.items = items;
        }

        public override int Count
        {
            get
            {
                return items.Length;
            }
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object objectValue)
        {
            // InstantiateItem returns the inflated layout itself as the page key, so reference
            // equality is enough to pair a view with its page.
            return view == objectValue;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var item = items[position];
            var layout = context.LayoutInflater.Inflate(Resource.Layout.ItemSlidePhotoConfirm, container, false);

            try
            {
                var imageView = layout.FindViewById<PhotoView>(Resource.Id.image);
                var imageViewLayout = layout.FindViewById<ImageViewerLayout>(Resource.Id.layout);

                var contain = "http";
                var httpsContain = "https";

                if (item.Contains(httpsContain))
                {
                    imageView.SetUrlDrawable(item, SplashScreen.User.Login, SplashScreen.User.Password);
                }
                else if (item.Contains(contain))
                {
                    // Only the first "http", the scheme, becomes "https".
                    var url = new Regex(contain).Replace(item, httpsContain, 1);
                    imageView.SetUrlDrawable(url, SplashScreen.User.Login, SplashScreen.User.Password);
                }
                else
                {
                    // Strings with no "http" anywhere are treated as local file paths and decoded
                    // through the file provider named by ConstString.FileProvider.
                    var bitmap = BitmapHelper.GetBitmapByFilePath(context, item, ConstString.FileProvider);
                    imageView.SetImageBitmap(bitmap);
                }

                imageView.PhotoTap += ImageView_PhotoTap;
                imageViewLayout.GestureListener = GetGestureListener(imageView);

                ((ViewPager)container).AddView(layout, 0);
            }
            catch (Exception ex)
            {
                // Errors while binding the page are reported to App Center rather than thrown, and
                // the inflated layout is still returned to the pager.
                Crashes.TrackError(ex);
            }

            return layout;
        }

        private ImageViewerGestireListener GetGestureListener(PhotoView photoView)
        {
            // Both the dismiss threshold and the dismiss animation use the PhotoView's Height as
            // read when the listener asks, not when the page is built.
            var contentProvider = new ContentProvider(photoView);
            var callBacks = new CallBacks(context);
            var gestireListener = new ImageViewerGestireListener(context, contentProvider, callBacks)
            {
                GestureInterceptor = InterceptResult.INTERCEPTED
            };

            return gestireListener;
        }

        private void ImageView_PhotoTap(object sender, PhotoTapEventArgs e)
        {
            PhotoTapEvent.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// objectView is the layout that InstantiateItem returned, so this removes exactly the view
        /// that was added there.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectView)
        {
            ((ViewPager)container).RemoveView((View)objectView);
        }

        private class ContentProvider : ContentSizeProvider
        {
            PhotoView photoView;

            public ContentProvider(PhotoView photoView)
            {
                this.photoView = photoView;
            }

            public int heightForCalculatingDismissThreshold()
            {
                return photoView.Height;
            }

            public int heightForDismissAnimation()
            {
                return photoView.Height;
            }
        }

        private class CallBacks : IImageViewerCallBacks
        {
            SlidePhotosActivity activity;

            public CallBacks(SlidePhotosActivity activity)
            {
                this.activity = activity;
            }

            public void OnFlickDismiss(long lickAnimationDuration)
            {
                // The flick animation's duration is passed unchanged to FinishInMillis.
                activity.FinishInMillis(lickAnimationDuration);
            }

            public void OnMove(float moveRatio)
            {
                // Only the magnitude of the move ratio reaches the activity, so a ratio of -0.4
                // dims the background the same as 0.4.
                activity.UpdateBackgroundDimmingAlpha(Math.Abs(moveRatio));
            }
        }
    }
}
