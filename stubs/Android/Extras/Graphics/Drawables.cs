// Stand-in for Android.Graphics.Drawables (Mono.Android): Drawable, BitmapDrawable (images from
// the app's resources) and ColorDrawable (colour backgrounds), drawn with SkiaSharp.
using SkiaSharp;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        private protected SKRectI Bounds;

        public virtual int Alpha { get; set; } = 255;

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public virtual Drawable Mutate() => this;

        public virtual void SetBounds(int left, int top, int right, int bottom)
        {
            Bounds = new SKRectI(left, top, right, bottom);
        }

        public abstract void Draw(Canvas canvas);
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        public override void Draw(Canvas canvas)
        {
            if (Bitmap == null)
                return;
            using (var skia = canvas.Open())
            using (var paint = new SKPaint { Color = SKColors.White.WithAlpha((byte)Alpha) })
            using (var image = SKImage.FromBitmap(Bitmap.Skia))
                skia.DrawImage(image, SKRect.Create(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height), new SKSamplingOptions(SKFilterMode.Linear), paint);
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        public override void Draw(Canvas canvas)
        {
            var argb = (uint)Color.ToArgb();
            using (var skia = canvas.Open())
            using (var paint = new SKPaint { Color = new SKColor(argb).WithAlpha((byte)((argb >> 24) * Alpha / 255)) })
                skia.DrawRect(SKRect.Create(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height), paint);
        }
    }
}
