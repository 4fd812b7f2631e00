// Stand-in for Android.Graphics.Drawables (Mono.Android): Drawable, BitmapDrawable (images from
// the app's resources) and ColorDrawable (colour backgrounds). The app draws a drawable only into
// a bitmap that nothing shows (the map pin), so drawing paints nothing.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual int Alpha { get; set; }

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public virtual Drawable Mutate() => this;

        public virtual void SetBounds(int left, int top, int right, int bottom)
        {
        }

        public virtual void Draw(Canvas canvas)
        {
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
        }
    }
}
