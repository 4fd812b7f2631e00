/*
 * Binds a list of issues to the rows of an Android list view. Items is the only data source.
 * SetItems, AddAllItems, AddItems and ClearItems change it, and each then calls
 * NotifyDataSetChanged so the list redraws. GetView fills one row per position with the issue
 * number, subject and project name. It greys and strikes out the row when the signed-in user is a
 * contractor and the issue's last checkup falls on the current UTC date.
 */
using System.Collections.Generic;
using System;
using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MapCheck.Core.Framework.Api.Models;
using MapCheck.Droid.Activitys;
using MapCheck.Droid.Framework.Helpers;

namespace MapCheck.Droid.Adapters
{
    public class IssuesListAdapter : BaseAdapter<IssueModel>
    {
        private Activity context;

        private readonly PaintFlags defaultFlag = PaintFlags.AntiAlias | PaintFlags.DevKernText | PaintFlags.EmbeddedBitmapText;
        private readonly PaintFlags strikeText = PaintFlags.StrikeThruText;

        private readonly Color colorGrey = Color.ParseColor("#757575");
        private readonly Color colorBlack = Color.ParseColor("#000000");

        /// <summary>
        /// SetItems and AddAllItems store the caller's list itself rather than a copy, so
        /// ClearItems and AddItems then change that caller's list too.
        /// </summary>
        public List<IssueModel> Items = new List<IssueModel>();

        public IssuesListAdapter(Activity context)
        {
            this.context = context;
        }

        public override IssueModel this[int position]
        {
            get { return Items[position]; }
        }

        public override int Count
        {
            get
            {
                return Items != null ? Items.Count : 0;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = Items[position];

            // Reuses the recycled row when one is given; otherwise it inflates a new
            // cell_menu_issue row that is not attached to a parent.
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.cell_menu_issue, null);

            bool isChecked = false;

            if (!string.IsNullOrEmpty(item.LastCheckupTime))
            {
                var now = DateTime.UtcNow;
                // LastCheckupTime must match the day.month.year hour:minute:second pattern
                // exactly, or ParseExact throws.
                var customDate = DateTime.ParseExact(item.LastCheckupTime, "dd.MM.yyyy HH:mm:ss", null);

                // A checkup counts as done when its day, month and year equal those of the current
                // UTC time; the time of day is ignored.
                isChecked = customDate.Day == now.Day && customDate.Month == now.Month && customDate.Year == now.Year;
            }


            // Ids of zero or below show a fixed text label instead of the numbered form.
            var viewIssueId = item.Id <= 0 ? "Добавлен" :
                                              "№: " + item.Id;

            view.FindViewById<TextView>(Resource.Id.txtViewIssueId).Text = viewIssueId;
            view.FindViewById<TextView>(Resource.Id.txtViewSubject).Text = item.Subject.Replace("респ Башкортостан, ", "");
            // Strike-through and grey apply only when the role is Contractor and the issue was
            // checked today. Every other row is reset to the default flags and black, which
            // matters because recycled rows keep the styling of earlier items.
            view.FindViewById<TextView>(Resource.Id.txtViewSubject).PaintFlags = SplashScreen.User.RoleId == (int)Core.Framework.Enums.Role.Contractor && isChecked ? strikeText : defaultFlag;
            view.FindViewById<TextView>(Resource.Id.txtViewSubject).SetTextColor(SplashScreen.User.RoleId == (int)Core.Framework.Enums.Role.Contractor && isChecked ? colorGrey : colorBlack);
            view.FindViewById<TextView>(Resource.Id.txtViewProjectName).Text = item.Progect.Name;
            view.FindViewById<TextView>(Resource.Id.txtViewProjectName).SetTextColor(SplashScreen.User.RoleId == (int)Core.Framework.Enums.Role.Contractor && isChecked ? colorGrey : colorBlack);

            view.FindViewById<ImageView>(Resource.Id.imgDelete).Visibility = ViewStates.Gone;

            return view;
        }

        public void SetItems(List<IssueModel> items)
        {
            Items = items;
            NotifyDataSetChanged();
        }

        public void ClearItems()
        {
            Items.Clear();
            NotifyDataSetChanged();
        }

        public void AddItems(List<IssueModel> items)
        {
            Items.AddRange(items);
            NotifyDataSetChanged();
        }

        public void AddAllItems(List<IssueModel> items)
        {
            Items = items;
            NotifyDataSetChanged();
        }
    }
}
