using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace MapCheck.Droid.Views.ImageViewer
{
    /// <summary>
    /// Both heights are in dp; the second sets the drag distance needed to dismiss.
    /// </summary>
    public interface ContentSizeProvider
    {
        /**
          * @return the window height in unit of dp
          */
        int heightForDismissAnimation();

        /**
         * @return the main area height in unit of dp
         */
        int heightForCalculatingDismissThreshold();
    }

    /// <summary>
    /// Whether the touch was consumed or left for other handlers.
    /// </summary>
    public enum InterceptResult
    {
        INTERCEPTED, IGNORED
    }


    /// <summary>
    /// Lets the host react to flick-dismiss and drag progress of the image viewer.
    /// </summary>
    public interface IImageViewerCallBacks
    {
        /// <summary>
        ///  allows application to control the behaviour of flick dismiss
        /// </summary>
        void OnFlickDismiss(long lickAnimationDuration);

        /**
         * e.g. follow these steps
         * 
         * 1. setDistanceToDismissing(event, 500) 
         * 2. setBackgroundOpacity(event, 0) 
         * 3. set visibility gone of your layout
         * 
         * @param moveRatio
         *            -1 for not dragging down, 0 for start moving 1 for dismiss
         */
        void OnMove(float moveRatio);
    }
}
