/*
 * Contract reporting which view was clicked and its list position.
 */
using Android.Views;

namespace MapCheck.Droid.Framework.Interfaces
{
    public interface IRecyclerClickListener
    {
        void OnClick(View view, int position);
    }
}
