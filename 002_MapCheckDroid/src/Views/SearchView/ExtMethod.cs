/*
 * Converts an ARGB int to an opaque Color.
 */
using Android.Graphics;
using Android.Support.Annotation;
using Java.Lang;

namespace MapCheck.Droid.Views.SearchView
{
    internal static class ExtMethod
    {
       public static Color ToColor(
          [ColorInt] this int colorArgb)
        {
            // The mask keeps RGB and drops alpha, so 0x80FF0000 becomes "#FF0000".
            return Color.ParseColor($"#{(16777215 & colorArgb):X6}");
        }
    }
}
