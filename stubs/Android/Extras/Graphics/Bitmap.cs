// Stand-in for Android.Graphics (Mono.Android): Bitmap, BitmapFactory, Canvas, Color, PaintFlags,
// Path and Point as the app calls them. Decoding, scaling and JPEG encoding are done by SkiaSharp.
using System;
using System.Globalization;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap skia)
        {
            Skia = skia;
        }

        internal SKBitmap Skia { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
        }

        /// <summary>
        /// Quality is not range-checked here, whereas Android throws for a quality outside 0-100.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(Skia))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        // Jpeg is the only format the app asks for.
        public sealed class CompressFormat : Java.Lang.Object
        {
            public static CompressFormat Jpeg { get; } = new CompressFormat();
        }

        public sealed class Config : Java.Lang.Object
        {
            public static Config Argb8888 { get; } = new Config();
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            return File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName), opts) : Decode(null, opts);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            return Decode(bytes, opts);
        }

        // As on Android: InSampleSize is rounded down to a power of two, the outputs are set to the
        // decoded size (-1 when the data cannot be decoded) and InJustDecodeBounds returns null.
        static Bitmap Decode(byte[] bytes, Options opts)
        {
            opts = opts ?? new Options();
            opts.OutWidth = opts.OutHeight = -1;
            using (var codec = bytes == null ? null : SKCodec.Create(new MemoryStream(bytes)))
            {
                if (codec == null)
                    return null;
                int sample = 1;
                while (sample * 2 <= opts.InSampleSize)
                    sample *= 2;
                int width = (codec.Info.Width + sample - 1) / sample;
                int height = (codec.Info.Height + sample - 1) / sample;
                opts.OutWidth = width;
                opts.OutHeight = height;
                if (opts.InJustDecodeBounds)
                    return null;
                var full = SKBitmap.Decode(codec, codec.Info.WithColorType(SKColorType.Rgba8888).WithAlphaType(SKAlphaType.Premul));
                if (full == null || sample == 1)
                    return full == null ? null : new Bitmap(full);
                var scaled = full.Resize(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul), new SKSamplingOptions(SKFilterMode.Linear));
                full.Dispose();
                return new Bitmap(scaled);
            }
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }

            public bool InMutable { get; set; }

            public int InSampleSize { get; set; }

            public int OutWidth { get; set; }

            public int OutHeight { get; set; }
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap bitmap;

        public Canvas(Bitmap bitmap)
        {
            // Any bitmap is accepted, whereas Android throws IllegalStateException for an
            // immutable bitmap, as decoded bitmaps are unless InMutable is set.
            this.bitmap = bitmap;
        }

        public virtual int Width => bitmap.Skia.Width;

        public virtual int Height => bitmap.Skia.Height;
    }

    // Nothing reads a colour's value back, so none is kept.
    public struct Color
    {
        // "#RRGGBB" or "#AARRGGBB", as Android parses them.
        public static Color ParseColor(string colorString)
        {
            // Colour names such as red, which Android also accepts, throw here.
            if (colorString == null || (colorString.Length != 7 && colorString.Length != 9) || colorString[0] != '#'
                || !uint.TryParse(colorString.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _))
                throw new ArgumentException("Unknown color: " + colorString);
            return new Color();
        }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        StrikeThruText = 16,
        DevKernText = 256,
        EmbeddedBitmapText = 1024
    }

    public class Path : Java.Lang.Object
    {
    }

    public class Point : Java.Lang.Object
    {
        /// <summary>
        /// The y coordinate is dropped here, while Android's Point keeps it in Y.
        /// </summary>
        public Point(int x, int y)
        {
            X = x;
        }

        public int X { get; set; }
    }
}
