// Stand-in for the PhotoView widget (ImageViews.Photo): an ImageView whose tap on the photo raises
// PhotoTap.
using System;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace ImageViews.Photo
{
    public class PhotoTapEventArgs : EventArgs
    {
    }

    public class PhotoView : ImageView
    {
        public PhotoView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<PhotoTapEventArgs> PhotoTap;

        internal override bool PerformClick()
        {
            if (PhotoTap == null)
                return base.PerformClick();
            PhotoTap(this, new PhotoTapEventArgs());
            return true;
        }
    }
}
