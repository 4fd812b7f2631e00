/*
 * A FrameLayout that hands the touches it sees to an ImageViewerGestireListener so gestures are
 * handled at the container level.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace MapCheck.Droid.Views.ImageViewer
{
    public class ImageViewerLayout : FrameLayout
    {
        /// <summary>
        /// Must be set before the first touch, because the touch handlers call it with no null
        /// check.
        /// </summary>
        public ImageViewerGestireListener GestureListener;

        public ImageViewerLayout(Context context)
          : base(context)
        {
        }

        public ImageViewerLayout(Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
        }

        public ImageViewerLayout(Context context, IAttributeSet attrs, int defStyleAttr)
          : base(context, attrs, defStyleAttr)
        {
        }

        public ImageViewerLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
          : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// Constructor the Xamarin runtime uses to wrap an existing Java instance.
        /// </summary>
        protected ImageViewerLayout(System.IntPtr javaReference, JniHandleOwnership transfer)
          : base(javaReference, transfer)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // When the listener consumes the event, returning true takes the gesture away from the
            // child views; otherwise the default decision applies.
            bool result = requireGestureListener().OnTouch(this, ev);
            if (result)
                return result;
            return base.OnInterceptTouchEvent(ev);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            requireGestureListener().OnTouch(this, e);
            // Always true, so the layout keeps receiving the rest of the gesture whatever the
            // listener returned.
            return true;
        }

        private ImageViewerGestireListener requireGestureListener()
        {
            return GestureListener;
        }
    }
}
