/*
 * Callback receiving the ImageView, its loaded drawable, source URL and cache flag.
 */
using Android.Graphics.Drawables;
using Android.Widget;

namespace MapCheck.Droid.Framework.Helpers.ImageAsync
{
    public interface IUrlImageViewCallback
    {
        void OnLoaded(ImageView imageView,Drawable loadedDrawable, string url, bool loadedFromCache);
    }
}
