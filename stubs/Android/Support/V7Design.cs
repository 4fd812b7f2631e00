// Stand-in for the Android support libraries v7 (AppCompat, RecyclerView), Design and Annotations:
// AppCompatActivity with its toolbar action bar, alert dialogs, recycler views, the navigation
// drawer's view, tabs, text input layouts and bottom sheets.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidStub;

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        /// <summary>
        /// Empty in this stub, so the up arrow is never shown; in the support library this shows
        /// the home button as an up affordance in the action bar.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
        }

        public virtual void SetHomeAsUpIndicator(int resId)
        {
        }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public virtual ActionBar SupportActionBar { get; } = new ActionBar();

        /// <summary>The toolbar shows the options menu, built on the next pass of the main thread.</summary>
        public virtual void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            // A null toolbar throws here, while in the support library null is allowed and clears
            // the toolbar action bar.
            toolbar.Owner = this;
            InvalidateOptionsMenu();
        }
    }

    public class AlertDialog : Android.App.Dialog
    {
        private string title;
        private string message;
        private readonly List<(string Role, string Text, Action Press)> buttons = new List<(string, string, Action)>();

        private AlertDialog(Context context) : base(context)
        {
        }

        internal override string Title
        {
            get { return title ?? ""; }
        }

        internal override string Message
        {
            get { return string.Join(" ", new[] { message, base.Message }.Where(t => !string.IsNullOrEmpty(t))); }
        }

        internal override List<(string Role, string Text, Action Press)> Buttons
        {
            get { return buttons.Concat(base.Buttons).ToList(); }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                dialog.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return Button("positive", text, handler);
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return Button("negative", text, handler);
            }

            private Builder Button(string role, string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.buttons.Add((role, text, () =>
                {
                    handler?.Invoke(dialog, new DialogClickEventArgs());
                    dialog.Dismiss();
                }));
                return this;
            }

            public virtual Builder SetView(View view)
            {
                dialog.ContentView = view;
                return this;
            }

            public virtual AlertDialog Create()
            {
                // Every call returns the same dialog, while the support library's Create builds a
                // new dialog on each call.
                return dialog;
            }
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        internal Android.App.Activity Owner;

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Title { get; set; }

        internal override string Describe()
        {
            return "\"" + Title + "\"";
        }
    }

    public class SwitchCompat : Android.Widget.CompoundButton
    {
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>Asks its adapter for every item view (view holders) at the next layout pass.</summary>
    public class RecyclerView : ViewGroup
    {
        private Adapter adapter;
        private bool pending;

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual void SetAdapter(Adapter adapter)
        {
            this.adapter = adapter;
            // A null adapter throws here, while RecyclerView accepts null to remove the adapter;
            // the previous adapter's handler is also never removed.
            adapter.Changed += Refill;
            Refill();
        }

        /// <summary>
        /// The layout manager is ignored, and items are added without one, while RecyclerView lays
        /// out nothing until a layout manager is set.
        /// </summary>
        public virtual void SetLayoutManager(LayoutManager layout)
        {
        }

        private void Refill()
        {
            if (pending)
                return;
            pending = true;
            Host.Post(() =>
            {
                pending = false;
                RemoveAllViews();
                for (int i = 0; i < adapter.ItemCount; i++)
                {
                    // A holder is created and bound for every item, always with view type 0, while
                    // RecyclerView creates only the visible ones and recycles them.
                    var holder = adapter.OnCreateViewHolder(this, 0);
                    holder.AdapterPosition = i;
                    adapter.OnBindViewHolder(holder, i);
                    AddView(holder.ItemView);
                }
            });
        }

        internal override string Describe()
        {
            return "(" + (adapter?.ItemCount ?? 0) + " items)";
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal event Action Changed;

            public abstract int ItemCount { get; }

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public void NotifyDataSetChanged()
            {
                Changed?.Invoke();
            }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            /// <summary>
            /// This gives true, while the support library's base LayoutManager gives false.
            /// </summary>
            public virtual bool CanScrollVertically()
            {
                return true;
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal View ItemView;

            public ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public int AdapterPosition { get; internal set; } = -1;
        }
    }

    public class GridLayoutManager : RecyclerView.LayoutManager
    {
        /// <summary>
        /// The span count is ignored, so items are not arranged in a grid.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount)
        {
        }

        public GridLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
        {
        }

        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout)
        {
        }

        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }
    }
}

namespace Android.Support.V7.Widget.Helper
{
    public class ItemTouchHelper : Java.Lang.Object
    {
    }
}

namespace Android.Support.Design.Widget
{
    public class AppBarLayout : Android.Widget.LinearLayout
    {
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class BottomSheetDialog : Android.App.Dialog
    {
        /// <summary>
        /// The theme argument is ignored.
        /// </summary>
        public BottomSheetDialog(Context context, int theme) : base(context)
        {
        }
    }

    public class FloatingActionButton : Android.Widget.ImageView
    {
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>The drawer's menu (InflateMenu) under its header view (app:headerLayout).</summary>
    public class NavigationView : Android.Widget.FrameLayout
    {
        internal readonly View Header;
        internal readonly Menu Menu = new Menu();

        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var xml = ((LayoutInflater.XmlAttrs)attrs).Element;
            Header = LayoutInflater.From(context).Inflate(Res.Ref(Res.Attr(xml, "headerLayout")), null, false);
            Header.ParentGroup = this;
        }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public virtual View GetHeaderView(int index)
        {
            // The index is ignored, and the one header is returned for any index.
            return Header;
        }

        public virtual void InflateMenu(int resId)
        {
            new MenuInflater().Inflate(resId, Menu);
        }

        internal void Select(IMenuItem item)
        {
            NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(item));
        }

        internal override IEnumerable<View> Shown
        {
            get { return new[] { Header }.Concat(Children); }
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            internal NavigationItemSelectedEventArgs(IMenuItem item)
            {
                MenuItem = item;
            }

            public IMenuItem MenuItem { get; }
        }
    }

    public class TabLayout : ViewGroup
    {
        internal Android.Support.V4.View.ViewPager Pager;

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager)
        {
            Pager = viewPager;
        }

        internal override string Describe()
        {
            if (Pager == null)
                return "";
            return string.Join(" | ", Enumerable.Range(0, Pager.Count).Select(i => "\"" + Pager.Title(i) + "\"" + (i == Pager.Current ? "*" : "")));
        }
    }

    public class TextInputLayout : Android.Widget.LinearLayout
    {
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Setting an error does not enable it here, while TextInputLayout turns errors on when a
        /// non-empty error is set.
        /// </summary>
        public string Error { get; set; }
        public virtual bool ErrorEnabled { get; set; }

        internal override string Describe()
        {
            return ErrorEnabled && !string.IsNullOrEmpty(Error) ? "error=\"" + Error + "\"" : "";
        }
    }
}

namespace Android.Support.Annotation
{
    public sealed class ColorIntAttribute : Attribute
    {
    }
}
