using System.Net;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Widget;
using MapCheck.Core.Framework.Api;
using RestSharp;

namespace MapCheck.Droid.Framework.Helpers.ImageAsync
{
    /// <summary>
    /// Loads a picture from a URL into an image view, signed in with the given user.
    /// </summary>
    public static class UrlImageViewHelper
    {
        public static void SetUrlDrawable(this ImageView imageView, string url, string login, string password)
        {
            imageView.SetUrlDrawable(url, Resource.Drawable.ic_image_broken, login, password);
        }

        /// <summary>
        /// Downloads off the UI thread and sets the picture when back on it; defaultResource is
        /// shown when the download or the decoding fails.
        /// </summary>
        public static async void SetUrlDrawable(this ImageView imageView, string url, int defaultResource, string login, string password)
        {
            var bitmap = await Task.Run(() => Download(url, login, password));
            if (bitmap != null)
                imageView.SetImageBitmap(bitmap);
            else
                imageView.SetImageResource(defaultResource);
        }

        private static Bitmap Download(string url, string login, string password)
        {
            new ApiClient().SetUser(login, password);
            var response = ApiClient.GetBaseReuest(url, Method.GET);
            if (response?.StatusCode != HttpStatusCode.OK || response.RawBytes == null)
                return null;

            return BitmapFactory.DecodeByteArray(response.RawBytes, 0, response.RawBytes.Length, new BitmapFactory.Options());
        }
    }
}
