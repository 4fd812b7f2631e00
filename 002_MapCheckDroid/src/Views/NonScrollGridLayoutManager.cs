/*
 * Provides a grid layout manager for RecyclerView whose vertical scrolling is switched off. Span
 * count, orientation and layout direction are passed to GridLayoutManager unchanged.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;

namespace MapCheck.Droid.Views
{
    public class NonScrollGridLayoutManager : GridLayoutManager
    {
        public NonScrollGridLayoutManager(Context context, int spanCount) : base(context, spanCount)
        {
        }

        public NonScrollGridLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public NonScrollGridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, spanCount, orientation, reverseLayout)
        {
        }

        protected NonScrollGridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        public override bool CanScrollVertically()
        {
            // With false, the RecyclerView does not consume vertical drags. Horizontal scrolling
            // keeps GridLayoutManager's behaviour.
            return false;
        }

    }
}
