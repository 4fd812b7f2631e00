/*
 * Loads images as Android bitmaps in one of two ways. The first reads a file through a
 * FileProvider content URI into memory and decodes the bytes. The second decodes straight from
 * disk with a sample size that shrinks large photos toward a target box. The synchronous and
 * Task-based loaders share the byte-reading and decoding steps, while the resize loader stands
 * apart and is the one the issue services call before upload.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Net;
using Android.Runtime;
using Android.Support.V4.Content;

namespace MapCheck.Droid.Framework.Helpers
{
    public class BitmapHelper
    {
        public static Bitmap GetBitmapByFilePath(Activity context, string filePath, string fileProvider)
        {
            // A missing file gives null rather than an exception, so callers have to check the
            // result.
            if (!File.Exists(filePath))
            {
                return null;
            }
            // The file is opened through the content resolver by its FileProvider URI, so
            // fileProvider has to name an authority whose configured paths cover filePath.
            Android.Net.Uri uri = FileProvider.GetUriForFile(context.ApplicationContext, fileProvider, new Java.IO.File(filePath));
            using Stream stream1 = context.ContentResolver.OpenInputStream(uri);
            
            byte[] bytes;
            using (MemoryStream stream = new MemoryStream())
            {
                stream1.CopyTo(stream);
                bytes = stream.ToArray();
            }
            var bitmap = ConverByteToBitmap(bytes);
            return bitmap;
        }

        public static Task<Bitmap> GetBitmapByFilePathAsync(Activity context, string filePath, string fileProvider)
        {
            // The existence check, the read and the decode all run on a thread-pool thread, and
            // the task result is null when the file is missing.
            return Task.Run(() => 
            {
                if (!File.Exists(filePath))
                {
                    return null;
                }

                var bytes = GetByteArrayByFilePath(context, filePath, fileProvider);
                var bitmap = ConverByteToBitmap(bytes);
                return bitmap;
            });
        }

        public static Bitmap LoadAndResizeBitmap(string fileName, int width, int height)
        {
            // First we get the the dimensions of the file on disk
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(fileName, options);

            // Next we calculate the ratio that we need to resize the image by
            // in order to fit the requested dimensions.
            int outHeight = options.OutHeight;
            int outWidth = options.OutWidth;
            int inSampleSize = 1;

            // Worked example with a 750x500 target: a 3000x2000 photo is landscape, so
            // inSampleSize = 2000 / 500 = 4 and it decodes at about 750x500. A 2000x3000 portrait
            // photo takes 2000 / 750 = 2 and decodes at about 1000x1500. Images already inside the
            // box keep sample size 1.
            if (outHeight > height || outWidth > width)
            {
                if (outWidth > outHeight)
                {
                    inSampleSize = outHeight / height;
                }
                else
                {
                    inSampleSize = outWidth / width;
                }
            }

            // Now we will load the image and have BitmapFactory resize it for us.
            options.InSampleSize = inSampleSize;
            options.InJustDecodeBounds = false;
            // InMutable asks for a bitmap that can still be drawn on or changed after decoding.
            options.InMutable = true;
            Bitmap resizedBitmap = BitmapFactory.DecodeFile(fileName, options);

            return resizedBitmap;
        }

        /// <summary>
        /// This method does no existence check of its own; GetBitmapByFilePathAsync checks before
        /// it calls here.
        /// </summary>
        public static byte[] GetByteArrayByFilePath(Activity context, string filePath, string fileProvider)
        {
            Android.Net.Uri uri = FileProvider.GetUriForFile(context.ApplicationContext, fileProvider, new Java.IO.File(filePath));
            using Stream stream1 = context.ContentResolver.OpenInputStream(uri);
            byte[] bytes;
            using (MemoryStream stream = new MemoryStream())
            {
                stream1.CopyTo(stream);
                bytes = stream.ToArray();
            }

            return bytes;
        }

        private static Bitmap ConverByteToBitmap(byte[] bytes)
        {
            // The first pass only fills in the image size in options; the second decodes the
            // pixels at full resolution because InSampleSize is 1.
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options);

            options.InSampleSize = 1;
            options.InJustDecodeBounds = false;

            var result = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options);
            return result;
        }


    }
}
