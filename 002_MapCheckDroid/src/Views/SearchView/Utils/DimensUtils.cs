/*
 * Converts dp to pixels as dp times the display density, rounded half to even.
 */
using System;
using Android.Content;

namespace MapCheck.Droid.Views.SearchView.Utils
{
    public static class DimensUtils
    {
        public static int ConvertDpToPx(int dp, Context context)
        {
            return (int)Math.Round(dp * context.Resources.DisplayMetrics.Density);
        }
    }
}
