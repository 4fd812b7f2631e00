// Stand-in for Android.Widget (Mono.Android): text, buttons, images, layouts, adapter views that
// ask their adapters for item views, and toasts (printed as they appear).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using AndroidStub;

namespace Android.Widget
{
    public class TextView : View
    {
        private string text = "";
        private readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        internal string Hint;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>Setting the text tells the text watchers, as typing does.</summary>
        public string Text
        {
            get { return text; }
            set
            {
                var old = text;
                var now = new Java.Lang.String(value ?? "");
                foreach (var w in watchers.ToList())
                    w.BeforeTextChanged(new Java.Lang.String(old), 0, old.Length, (value ?? "").Length);
                text = value ?? "";
                foreach (var w in watchers.ToList())
                    w.OnTextChanged(now, 0, old.Length, text.Length);
                foreach (var w in watchers.ToList())
                    w.AfterTextChanged(new Editable(text));
            }
        }

        internal void SetText(string value)
        {
            text = value ?? "";
        }

        public virtual InputTypes InputType { get; set; }
        public virtual PaintFlags PaintFlags { get; set; }

        public virtual void AddTextChangedListener(ITextWatcher watcher)
        {
            watchers.Add(watcher);
        }

        /// <summary>
        /// Ignored in this stub, while Android changes the text color.
        /// </summary>
        public virtual void SetTextColor(Color color)
        {
        }

        internal override string Describe()
        {
            var s = "\"" + text + "\"";
            if (text.Length == 0 && !string.IsNullOrEmpty(Hint))
                s += " hint=\"" + Hint + "\"";
            if ((InputType & InputTypes.TextVariationPassword) != 0)
                s += " password";
            if (!Enabled)
                s += " disabled";
            return s;
        }

        private class Editable : Java.Lang.Object, IEditable
        {
            public Editable(string value) : base(value)
            {
            }
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Ignored in this stub, while Android moves the cursor and throws for an index outside the
        /// text.
        /// </summary>
        public virtual void SetSelection(int index)
        {
        }
    }

    public abstract class CompoundButton : Button
    {
        private bool isChecked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (ParentGroup as RadioGroup)?.ChildChecked(this);
            }
        }

        internal override bool PerformClick()
        {
            Checked = this is RadioButton || !Checked;
            base.PerformClick();
            return true;
        }

        internal override string Describe()
        {
            return base.Describe() + (Checked ? " checked" : "");
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            internal CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ImageView : View
    {
        internal Bitmap Bitmap;

        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual void SetImageBitmap(Bitmap bm)
        {
            Bitmap = bm;
            ImageRes = 0;
        }

        public virtual void SetImageResource(int resId)
        {
            ImageRes = resId;
            Bitmap = null;
        }

        /// <summary>
        /// Ignored in this stub, while Android changes how the image is scaled.
        /// </summary>
        public virtual void SetScaleType(ScaleType scaleType)
        {
        }

        internal override string Describe()
        {
            return Bitmap != null ? "[bitmap]" : base.Describe();
        }

        public sealed class ScaleType : Java.Lang.Object
        {
            public static ScaleType CenterCrop { get; } = new ScaleType();
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(null)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        private static int generatedId;

        /// <summary>A radio button added without an id gets a generated one, as Android's group gives it.</summary>
        public override void AddView(View child, int index)
        {
            if (child is RadioButton && child.Id == 0)
                child.Id = ++generatedId;
            base.AddView(child, index);
        }

        /// <summary>One checked button at a time; the group tells its listeners.</summary>
        internal void ChildChecked(CompoundButton button)
        {
            if (!button.Checked)
                return;
            foreach (var other in Children.OfType<CompoundButton>().Where(b => b != button && b.Checked))
                other.Checked = false;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            internal CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }

    public interface IListAdapter
    {
    }

    public interface ISpinnerAdapter
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual void NotifyDataSetChanged()
        {
            Changed?.Invoke();
        }

        internal virtual object ItemAt(int position)
        {
            return null;
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter<T> : BaseAdapter
    {
        private readonly Context context;
        private readonly IList<T> items;

        /// <summary>
        /// The layout resource is ignored here, while Android inflates it for every row.
        /// </summary>
        public ArrayAdapter(Context context, int resource, IList<T> objects)
        {
            this.context = context;
            items = objects;
        }

        public virtual void SetDropDownViewResource(int resource)
        {
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new TextView is made on each call and convertView is never reused, unlike
            // Android's ArrayAdapter, which recycles it.
            var view = new TextView(context);
            view.SetText(Convert.ToString(items[position]));
            return view;
        }

        internal override object ItemAt(int position)
        {
            return items[position];
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        internal BaseAdapter Source;

        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal int Selection = InvalidPosition;

        public virtual Java.Lang.Object SelectedItem
        {
            get
            {
                if (Source == null || Selection < 0 || Selection >= Source.Count)
                    return null;
                return new Java.Lang.Object(Source.ItemAt(Selection));
            }
        }

        public virtual int Count
        {
            get { return Source?.Count ?? 0; }
        }

        internal void RaiseItemClick(int position)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(position));
        }

        internal void RaiseItemSelected()
        {
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs());
        }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
        }
    }

    public enum ScrollState
    {
    }

    /// <summary>Makes a view for every item the adapter has; eight rows fit on the screen.</summary>
    public abstract class AbsListView : AdapterView
    {
        private const int RowsOnScreen = 8;
        private IOnScrollListener scrollListener;
        private bool pending;
        internal readonly List<View> Footers = new List<View>();

        public AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        private int first;

        public virtual int FirstVisiblePosition
        {
            get { return first; }
        }

        public virtual int LastVisiblePosition
        {
            get { return Math.Min(ChildCount, first + RowsOnScreen) - 1; }
        }

        /// <summary>The user scrolls until row n shows (the listener hears of it).</summary>
        internal void ScrollTo(int n)
        {
            if (n >= first && n < first + RowsOnScreen)
                return;
            first = Math.Max(0, n - RowsOnScreen + 1);
            Scrolled();
        }

        private void Scrolled()
        {
            first = Math.Max(0, Math.Min(first, ChildCount - RowsOnScreen));
            // OnScrollStateChanged is never called here, while Android reports each change of
            // scroll state.
            scrollListener?.OnScroll(this, first, LastVisiblePosition - first + 1, Count);
        }

        public override int Count
        {
            get { return base.Count + Footers.Count; }
        }

        public virtual void SetOnScrollListener(IOnScrollListener listener)
        {
            scrollListener = listener;
        }

        /// <summary>Asks the adapter for the item views at the next layout pass.</summary>
        internal void Refill()
        {
            if (pending)
                return;
            pending = true;
            Host.Post(() =>
            {
                pending = false;
                RemoveAllViews();
                for (int i = 0; i < Source.Count; i++)
                    AddView(Source.GetView(i, null, this));
                foreach (var footer in Footers)
                    AddView(footer);
                Scrolled();
            });
        }

        internal override string Describe()
        {
            return "(" + (Source?.Count ?? 0) + " items)";
        }

        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState);
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual IListAdapter Adapter
        {
            set
            {
                // Only a BaseAdapter is accepted here, and any other adapter throws on the cast,
                // while Android takes any ListAdapter; the adapter cannot be read back either.
                Source = (BaseAdapter)value;
                Source.Changed += Refill;
                Refill();
            }
        }

        public virtual void AddFooterView(View v)
        {
            Footers.Add(v);
            AddView(v);
        }

        public virtual bool RemoveFooterView(View v)
        {
            RemoveView(v);
            return Footers.Remove(v);
        }
    }

    /// <summary>Tells ItemSelected at the next layout pass when the selection changed.</summary>
    public abstract class AbsSpinner : AdapterView
    {
        private int notified = InvalidPosition;

        public AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual ISpinnerAdapter Adapter
        {
            set
            {
                Source = (BaseAdapter)value;
                notified = InvalidPosition;
                SetSelection(Source.Count > 0 ? 0 : InvalidPosition);
            }
        }

        public virtual void SetSelection(int position)
        {
            Selection = position;
            Host.Post(() =>
            {
                if (Selection != notified && Selection >= 0)
                {
                    notified = Selection;
                    RaiseItemSelected();
                }
            });
        }

        internal override string Describe()
        {
            var items = Enumerable.Range(0, Source?.Count ?? 0).Select(i => "\"" + Source.ItemAt(i) + "\"");
            return "\"" + SelectedItem + "\" items: " + string.Join(", ", items) + (Enabled ? "" : " disabled");
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public enum ToastLength
    {
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        private string text;

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // The duration is ignored, and Show prints the text at once rather than showing it on
            // screen for that long.
            return new Toast { text = text };
        }

        public virtual void Show()
        {
            Host.Out.WriteLine("TOAST: " + text);
        }
    }
}
