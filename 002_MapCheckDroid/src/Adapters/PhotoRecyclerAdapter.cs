/*
 * Supplies photo thumbnails to a RecyclerView and reports taps on them. OnBindViewHolder registers
 * the adapter as the click listener of each holder. The holder calls OnClick with its position,
 * and OnClick raises OnItemClick with the matching AttachmentModel. Thumbnail URLs containing http
 * or https load remotely with the signed-in user's login and password; anything else is used as a
 * local file path.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using Android.Support.V7.Widget;
using Android.Views;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Droid.Activitys;
using MapCheck.Droid.Framework.Helpers;
using MapCheck.Droid.Framework.Helpers.ImageAsync;
using MapCheck.Droid.Framework.Interfaces;

namespace MapCheck.Droid.Adapters
{
    public class PhotoRecyclerAdapter : RecyclerView.Adapter, IRecyclerClickListener
    {
        /// <summary>
        /// The empty default delegate lets OnClick raise the event with no null check when nobody
        /// has subscribed.
        /// </summary>
        public event EventHandler<AttachmentModel> OnItemClick = delegate { };

        /// <summary>
        /// Null when the constructor gets no list. ItemCount then reports 0, but AddItem and
        /// AddItems need a list set first.
        /// </summary>
        public List<AttachmentModel> items;

        public PhotoRecyclerAdapter(List<AttachmentModel> items = null)
        {
            this.items = items;
        }

        public override int ItemCount
        {
            get
            {
                return items != null ? items.Count : 0;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = items[position];
            var url = item.ThumbnailUrl;

            var photoHolder = viewHolder as PhotoRecyclerAdapterViewHolder;
            if (photoHolder == null)
                return;

            photoHolder.SetItemClickListener(this);

            // https is tested first because every https URL also contains http.
            if (url.Contains("https"))
            {
                photoHolder.imgPhoto.SetUrlDrawable(url, Resource.Drawable.ic_image_broken, SplashScreen.User.Login, SplashScreen.User.Password);
            }
            else if (url.Contains("http"))
            {
                // Only the first "http", the scheme, becomes "https".
                var img = new Regex("http").Replace(url, "https", 1);
                photoHolder.imgPhoto.SetUrlDrawable(img, Resource.Drawable.ic_image_broken, SplashScreen.User.Login, SplashScreen.User.Password);
            }
            else
            {
                // Anything that is not a web address goes to BitmapHelper as a local path, with
                // 300 and 300 as the size arguments.
                var img = BitmapHelper.LoadAndResizeBitmap(url, 300, 300);
                photoHolder.imgPhoto.SetImageBitmap(img);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.card_photo_item, parent, false);
            return new PhotoRecyclerAdapterViewHolder(itemView);
        }

        public void SetItems(List<AttachmentModel> items)
        {
            this.items = items;
            NotifyDataSetChanged();
        }

        public void AddItem(AttachmentModel item)
        {
            items.Add(item);
            NotifyDataSetChanged();
        }

        public void AddItems(List<AttachmentModel> items)
        {
            this.items.AddRange(items);
            NotifyDataSetChanged();
        }

        public void OnClick(View view, int position)
        {
            var item = items[position];
            OnItemClick(view, item);
        }
    }
}
