/*
 * Holds the photo ImageView of one card. Taps on the card's RelativeLayout go to the listener set
 * through SetItemClickListener, together with the holder's current adapter position. The listener
 * must be set before the first tap, and the adapter does this on every bind.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MapCheck.Droid.Framework.Interfaces;
using EventHandler = System.EventHandler;

namespace MapCheck.Droid.Adapters
{
    public class PhotoRecyclerAdapterViewHolder : RecyclerView.ViewHolder
    {
        public ImageView imgPhoto { get; private set; }

        IRecyclerClickListener itemClick;

        public PhotoRecyclerAdapterViewHolder(View itemView) : base(itemView)
        {
            imgPhoto = itemView.FindViewById<ImageView>(Resource.Id.imgPhoto);
            var relativeLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutPhoto);

            relativeLayout.Click += (s, e) =>
            {
                itemClick.OnClick(itemView, AdapterPosition);
            };
        }

        public void SetItemClickListener(IRecyclerClickListener clickListener)
        {
            itemClick = clickListener;
        }
    }
}
