/*
 * Provides a ViewPager for paging through photos in which an exception raised while deciding
 * whether to intercept a touch does not escape.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace MapCheck.Droid.Views
{
    public class PhotoViewPager : ViewPager
    {

        protected PhotoViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PhotoViewPager(Context context) : base(context)
        {
        }

        public PhotoViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // The bare catch takes every exception type, and false leaves the event with the child
            // views.
            try
            {
               return base.OnInterceptTouchEvent(ev);
            }
            catch
            {
               return false;
            }
        }
    }
}
