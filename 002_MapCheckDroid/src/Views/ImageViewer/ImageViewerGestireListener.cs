/*
 * Turns vertical drags on a view into a swipe-to-dismiss gesture. OnTouch records the touch-down
 * point and starts a VelocityTracker. Once a drag is past the touch slop and more vertical than
 * horizontal, it moves the view with the finger and reports progress through OnMove. On Up or
 * Cancel it either dismisses the view or animates it back to rest, and AnimationUpdated keeps
 * reporting progress on each animation frame. The drag flags are cleared on every Up or Cancel so
 * the next gesture starts fresh.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.View.Animation;
using Android.Views;
using Java.Lang;
using System;
using static Android.Animation.ValueAnimator;

namespace MapCheck.Droid.Views.ImageViewer {
    public class ImageViewerGestireListener : Java.Lang.Object, View.IOnTouchListener {
        Context context;
        ContentSizeProvider contentHeightProvider;
        IImageViewerCallBacks flickCallbacks;

        private float downX;
        private float downY;

        private float lastTouchX;
        private float lastTouchY;

        /// <summary>
        /// Fraction of the provider's height that a drag must pass to dismiss; with a height of
        /// 1000 the threshold is 300 px.
        /// </summary>
        private const float flickThresholdSlop = 0.3f;

        VelocityTracker velocityTracker;
        bool verticalScrollRegistered;
        bool gestureCanceledUntilNextTouchDown;
        bool gestureInterceptedUntilNextTouchDown;
        ViewConfiguration viewConfiguration;
        int touchSlop;
        int maximumFlingVelocity;

        FastOutSlowInInterpolator ANIM_INTERPOLATOR = new FastOutSlowInInterpolator();

        int lastAction = -1;

        public InterceptResult GestureInterceptor = InterceptResult.IGNORED;

        public ImageViewerGestireListener() { }

        public ImageViewerGestireListener(Context context, ContentSizeProvider contentHeightProvider, IImageViewerCallBacks flickCallbacks) {
            this.flickCallbacks = flickCallbacks;
            this.contentHeightProvider = contentHeightProvider;
            this.context = context;

            viewConfiguration = ViewConfiguration.Get(context);
            touchSlop = viewConfiguration.ScaledTouchSlop;
            maximumFlingVelocity = viewConfiguration.ScaledMaximumFlingVelocity;
        }

        public bool OnTouch(View view, MotionEvent e) {
            var curX = e.RawX;
            var curY = e.RawY;
            // Offsets from the touch-down point; distanceY below is an offset from the previous
            // event.
            var scaleX = curX - downX;
            var scaleY = curY - downY;
            var absScaleX = System.Math.Abs(scaleX);
            var absScaleY = System.Math.Abs(scaleY);
            var distanceY = curY - lastTouchY;

            // Drops a repeated event with the same position and action before any state changes,
            // so its movement is not applied twice.
            if (curX == lastTouchX && curY == lastTouchY && lastAction == (int)e.Action) {
                return false;
            }

            lastTouchX = curX;
            lastTouchY = curY;
            lastAction = (int)e.Action;

            switch (e.Action) {
                case MotionEventActions.Down:
                    downX = curX;
                    downY = curY;

                    // A new tracker is obtained on each Down and recycled on Up or Cancel.
                    velocityTracker = VelocityTracker.Obtain();
                    velocityTracker.AddMovement(e);

                    return false;

                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    if (verticalScrollRegistered) {
                        var hasScrolledEnoughToFlickAway = HasFingerMovedEnoughToFlick(absScaleY);

                        if (hasScrolledEnoughToFlickAway) {
                            AnimateDismissal(view);
                        } else {
                            // Units of 1000 give YVelocity in pixels per second.
                            velocityTracker.ComputeCurrentVelocity(1000);
                            var absVelocityY = System.Math.Abs(velocityTracker.YVelocity);

                            // Integer arithmetic on the view height; for a height of 2000,
                            // minFlick is 1200 px/s and minDist is 200 px.
                            var minFlick = view.Height * 6 / 10;
                            var minDist = view.Height / 10;

                            // A short drag still dismisses if it was fast enough, but only below
                            // the system's maximum fling velocity.
                            if (absVelocityY > minFlick
                                && absScaleY >= minDist
                                && absVelocityY < maximumFlingVelocity) {
                                // A flick dismissal reports a 100 ms duration; a distance-based
                                // dismissal uses 0.
                                AnimateDismissal(view, flickAnimDuration: 100);
                            } else {
                                AnimateViewBackToPosition(view);
                            }
                        }
                    }
                    velocityTracker.Recycle();
                    verticalScrollRegistered = false;
                    gestureInterceptedUntilNextTouchDown = false;
                    gestureCanceledUntilNextTouchDown = false;
                    return false;


                case MotionEventActions.Move:

                    if (gestureInterceptedUntilNextTouchDown ||
                        gestureCanceledUntilNextTouchDown) {
                        return false;
                    }

                    if (!verticalScrollRegistered) {
                        // If the first Move has no vertical offset from the down point, the rest
                        // of the gesture is ignored until the next Down.
                        if (scaleY == 0) {
                            gestureInterceptedUntilNextTouchDown = true;
                            return false;
                        }
                    }

                    // With a touchSlop of 24, a drag of 30 px down and 10 px sideways starts
                    // dragging, while 30 down and 40 sideways does not.
                    var hasExceededTouchSlop = absScaleY > touchSlop && absScaleY > absScaleX;

                    if (verticalScrollRegistered || hasExceededTouchSlop) {
                        verticalScrollRegistered = true;
                        // distanceY is measured from the previous event, so adding it each time
                        // keeps the view under the finger.
                        view.TranslationY = view.TranslationY + distanceY;
                        // Stops the parent from intercepting the rest of this gesture once the
                        // vertical drag owns it.
                        view.Parent.RequestDisallowInterceptTouchEvent(true);
                        DispatchOnPhotoMoveCallback(view);
                        velocityTracker?.AddMovement(e);
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        void AnimateViewBackToPosition(View view) {
            // Resets translation and rotation over 200 ms, and reports each frame through OnMove
            // so listeners see progress return to zero.
            view.Animate()
                .TranslationX(0)
                .TranslationY(0)
                .Rotation(0)
                .SetDuration(200)
                .SetUpdateListener(new AnimationUpdated(this, view))
                .SetInterpolator(ANIM_INTERPOLATOR)
                .Start();
        }

        void AnimateDismissal(View view, long flickAnimDuration = 0) {
            // Sets no property to animate, only a duration, an interpolator and the update
            // listener. The start action hands the duration to OnFlickDismiss.
            view.Animate().WithStartAction(new Runnable(() => {
                flickCallbacks.OnFlickDismiss(flickAnimDuration);
            })).SetDuration(flickAnimDuration).SetInterpolator(ANIM_INTERPOLATOR)
            .SetUpdateListener(new AnimationUpdated(this, view)).Start();
        }

        private void DispatchOnPhotoMoveCallback(View view) {
            // Progress as a fraction of view height: a TranslationY of 300 on a height of 1200
            // gives 0.25, and the value is negative when the view is dragged upward.
            var percent = view.TranslationY / view.Height;
            flickCallbacks.OnMove(percent);
        }

        bool HasFingerMovedEnoughToFlick(float distanceYAbs) {
            // The dismiss threshold scales with the provider's height rather than the view's own
            // height.
            var flickThreshold = contentHeightProvider.heightForCalculatingDismissThreshold() * flickThresholdSlop;
            return (distanceYAbs > flickThreshold);
        }

        /// <summary>
        /// Forwards each animation frame to DispatchOnPhotoMoveCallback for the view it was created
        /// with.
        /// </summary>
        private class AnimationUpdated : Java.Lang.Object, IAnimatorUpdateListener {
            private ImageViewerGestireListener gestireListener;
            private View view;

            public AnimationUpdated(ImageViewerGestireListener gestireListener, View view) {
                this.view = view;
                this.gestireListener = gestireListener;
            }

            public void OnAnimationUpdate(ValueAnimator animation) {
                gestireListener.DispatchOnPhotoMoveCallback(view);
            }
        }
    }
}
