// Stand-in for Android.Views, Android.Views.Animations and Android.Views.InputMethods (Mono.Android):
// the view tree, layout and menu inflation from the app's Resources/ XML, menus and animations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Animation;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views.Animations;
using AndroidStub;

namespace Android.Views
{
    using Animation = Android.Views.Animations.Animation;

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public class View : Java.Lang.Object
    {
        internal ViewGroup ParentGroup;
        internal string LayoutGravity;
        internal int ImageRes;
        private Animation animation;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, Android.Util.IAttributeSet attrs) : this(context)
        {
        }

        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public Context Context { get; }

        public IViewParent Parent
        {
            get { return ParentGroup; }
        }

        public virtual int Id { get; set; }
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Clickable { get; set; }
        public virtual Java.Lang.Object Tag { get; set; }
        public virtual Drawable Background { get; set; }
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public virtual float TranslationY { get; set; }

        public int Height
        {
            get { return 0; }
        }

        public int Width
        {
            get { return 0; }
        }

        public virtual IBinder WindowToken
        {
            get { return null; }
        }

        public virtual Animation Animation
        {
            get { return animation; }
        }

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Find(id);
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Host.PostDelayed(action, delayMillis);
            return true;
        }

        public virtual float GetY()
        {
            return 0;
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        public virtual ViewPropertyAnimator Animate()
        {
            return new ViewPropertyAnimator(this);
        }

        /// <summary>The animation ends (AnimationEnd) after its duration, on the main thread.</summary>
        public virtual void StartAnimation(Animation animation)
        {
            this.animation = animation;
            Host.PostDelayed(() => animation.End(), 300);
        }

        internal virtual View Find(int id)
        {
            return Id == id ? this : null;
        }

        /// <summary>A user's tap: false when nothing handles it.</summary>
        internal virtual bool PerformClick()
        {
            if (Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        internal void SetFocus(bool hasFocus)
        {
            FocusChange?.Invoke(this, new FocusChangeEventArgs(hasFocus));
        }

        internal bool HasClick
        {
            get { return Click != null; }
        }

        /// <summary>Children the user sees (all children for a plain group).</summary>
        internal virtual IEnumerable<View> Shown
        {
            get { return Enumerable.Empty<View>(); }
        }

        /// <summary>What the screen listing shows after the type: text and state.</summary>
        internal virtual string Describe()
        {
            return ImageRes != 0 ? "[" + Res.Name(ImageRes) + "]" : "";
        }

        internal void Walk(Action<View> action)
        {
            if (Visibility != ViewStates.Visible)
                return;
            action(this);
            foreach (var child in Shown.ToList())
                child.Walk(action);
        }

        /// <summary>Visible texts below this view (buttons' texts only when asked).</summary>
        internal IEnumerable<string> Texts(bool buttons)
        {
            var texts = new List<string>();
            Walk(v =>
            {
                if (v is Android.Widget.TextView t && !string.IsNullOrEmpty(t.Text) && (buttons || !(v is Android.Widget.Button)))
                    texts.Add(t.Text);
            });
            return texts;
        }

        internal bool IsShown
        {
            get
            {
                for (View v = this; v != null; v = v.ParentGroup)
                {
                    if (v.Visibility != ViewStates.Visible || (v.ParentGroup != null && !v.ParentGroup.Shown.Contains(v)))
                        return false;
                }
                return true;
            }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            internal FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual int ChildCount
        {
            get { return Children.Count; }
        }

        public virtual View GetChildAt(int index)
        {
            return index >= 0 && index < Children.Count ? Children[index] : null;
        }

        public virtual void AddView(View child)
        {
            AddView(child, -1);
        }

        public virtual void AddView(View child, int index)
        {
            child.ParentGroup?.RemoveView(child);
            child.ParentGroup = this;
            if (index < 0 || index > Children.Count)
                Children.Add(child);
            else
                Children.Insert(index, child);
        }

        public virtual void RemoveView(View view)
        {
            if (Children.Remove(view))
                view.ParentGroup = null;
        }

        internal void RemoveAllViews()
        {
            foreach (var child in Children.ToList())
                RemoveView(child);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }

        public virtual void StartLayoutAnimation()
        {
        }

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
        }

        internal override View Find(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in Children.ToList())
            {
                var found = child.Find(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal override IEnumerable<View> Shown
        {
            get { return Children; }
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
            }
        }
    }

    /// <summary>Builds views from the app's Resources/layout XML: views by tag name, ids by name.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        private static List<Type> viewTypes;
        private readonly Context context;

        internal LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public virtual View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var xml = Res.Xml(resource);
            if (xml.Name.LocalName == "merge")
            {
                BuildChildren(xml, root);
                return root;
            }
            var view = Build(xml);
            if (attachToRoot && root != null)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private void BuildChildren(XElement xml, ViewGroup parent)
        {
            foreach (var e in xml.Elements())
            {
                if (e.Name.LocalName == "merge" || e.Name.LocalName == "requestFocus")
                    continue;
                if (e.Name.LocalName == "include")
                {
                    var layout = Res.Ref(Res.Attr(e, "layout"));
                    var included = Res.Xml(layout);
                    if (included.Name.LocalName == "merge")
                    {
                        BuildChildren(included, parent);
                        continue;
                    }
                    var view = Build(included);
                    Apply(view, e);
                    parent.AddView(view);
                    continue;
                }
                parent.AddView(Build(e));
            }
        }

        private View Build(XElement e)
        {
            var tag = e.Name.LocalName == "view" ? Res.Attr(e, "class") : e.Name.LocalName;
            var type = Resolve(tag, e.HasElements);
            var attrs = new XmlAttrs { Element = e };
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(Android.Util.IAttributeSet) });
            var view = ctor != null
                ? (View)ctor.Invoke(new object[] { context, attrs })
                : (View)Activator.CreateInstance(type, context);
            Apply(view, e);
            if (view is ViewGroup group)
                BuildChildren(e, group);
            return view;
        }

        /// <summary>The XML attributes a user can see or the code reads.</summary>
        private static void Apply(View view, XElement e)
        {
            string a;
            if ((a = Res.Attr(e, "id")) != null)
                view.Id = Res.Id(a);
            if ((a = Res.Attr(e, "visibility")) != null)
                view.Visibility = a == "gone" ? ViewStates.Gone : a == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if (Res.Attr(e, "enabled") == "false")
                view.Enabled = false;
            if ((a = Res.Attr(e, "tag")) != null)
                view.Tag = Res.Text(a);
            if ((a = Res.Attr(e, "layout_gravity")) != null)
                view.LayoutGravity = a;
            if ((a = Res.Attr(e, "background")) != null)
                view.Background = new ColorDrawable(Android.Graphics.Color.ParseColor(a.StartsWith("#") ? a : "#000000"));
            if ((a = Res.Attr(e, "src") ?? Res.Attr(e, "srcCompat")) != null)
                view.ImageRes = Res.Ref(a);
            if (view is Android.Widget.TextView text)
            {
                if ((a = Res.Attr(e, "text")) != null)
                    text.SetText(Res.Text(a));
                text.Hint = Res.Text(Res.Attr(e, "hint"));
                if ((Res.Attr(e, "inputType") ?? "").Contains("Password") || Res.Attr(e, "password") == "true")
                    text.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
            }
            if (view is Android.Widget.CompoundButton button && Res.Attr(e, "checked") == "true")
                button.Checked = true;
            if (view is Android.Support.V7.Widget.Toolbar toolbar && (a = Res.Attr(e, "title")) != null)
                toolbar.Title = Res.Text(a);
        }

        private static Type Resolve(string tag, bool hasChildren)
        {
            lock (types)
            {
                if (types.TryGetValue(tag, out var known))
                    return known;
                if (viewTypes == null)
                {
                    viewTypes = new[] { typeof(View).Assembly, Host.AppAssembly }
                        .SelectMany(a => a.GetTypes())
                        .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && !t.IsNested)
                        .ToList();
                }
                var simple = tag.Substring(tag.LastIndexOf('.') + 1);
                var type = viewTypes.FirstOrDefault(t => t.FullName.Equals(tag, StringComparison.OrdinalIgnoreCase))
                    ?? viewTypes.FirstOrDefault(t => !tag.Contains('.') && (t.Namespace == "Android.Widget" || t.Namespace == "Android.Views") && t.Name == simple)
                    ?? viewTypes.FirstOrDefault(t => t.Name == simple);
                if (type == null)
                {
                    // Views the app never looks up by type (cards, scroll views...) stand in as the nearest plain view.
                    type = simple.EndsWith("EditText") ? typeof(Android.Widget.EditText)
                        : simple.EndsWith("Button") ? typeof(Android.Widget.Button)
                        : simple.EndsWith("TextView") ? typeof(Android.Widget.TextView)
                        : simple.EndsWith("ImageView") ? typeof(Android.Widget.ImageView)
                        : hasChildren || simple.EndsWith("Layout") || simple.EndsWith("View") ? typeof(Android.Widget.FrameLayout)
                        : typeof(View);
                }
                types[tag] = type;
                return type;
            }
        }

        internal class XmlAttrs : Java.Lang.Object, Android.Util.IAttributeSet
        {
            public XElement Element;
        }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
    }

    public interface IMenuItemOnMenuItemClickListener
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    public interface IMenuItemOnActionExpandListener
    {
        bool OnMenuItemActionCollapse(IMenuItem item);
        bool OnMenuItemActionExpand(IMenuItem item);
    }

    internal class Menu : Java.Lang.Object, IMenu
    {
        public readonly List<MenuItem> Items = new List<MenuItem>();

        public IMenuItem FindItem(int id)
        {
            return Items.FirstOrDefault(i => i.ItemId == id);
        }
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; set; }
        public string Title;
        public bool Visible = true;
        public IMenuItemOnMenuItemClickListener Listener;

        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener)
        {
            Listener = menuItemClickListener;
            return this;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        internal MenuInflater()
        {
        }

        public virtual void Inflate(int menuRes, IMenu menu)
        {
            var items = ((Menu)menu).Items;
            foreach (var e in Res.Xml(menuRes).Descendants().Where(d => d.Name.LocalName == "item"))
            {
                items.Add(new MenuItem
                {
                    ItemId = Res.Attr(e, "id") != null ? Res.Id(Res.Attr(e, "id")) : 0,
                    Title = Res.Text(Res.Attr(e, "title")),
                    Visible = Res.Attr(e, "visible") != "false"
                });
            }
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; internal set; }
        public float RawX { get; internal set; }
        public float RawY { get; internal set; }
    }

    public sealed class VelocityTracker : Java.Lang.Object
    {
        public static VelocityTracker Obtain()
        {
            return new VelocityTracker();
        }

        public float YVelocity
        {
            get { return 0; }
        }

        public void AddMovement(MotionEvent e)
        {
        }

        public void ComputeCurrentVelocity(int units)
        {
        }

        public void Recycle()
        {
        }
    }

    public class ViewConfiguration : Java.Lang.Object
    {
        public static ViewConfiguration Get(Context context)
        {
            return new ViewConfiguration();
        }

        public virtual int ScaledMaximumFlingVelocity
        {
            get { return 8000; }
        }

        public virtual int ScaledTouchSlop
        {
            get { return 8; }
        }
    }

    /// <summary>Jumps to the end values when started.</summary>
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View view;
        private float? translationY;
        private Java.Lang.IRunnable startAction;
        private ValueAnimator.IAnimatorUpdateListener listener;

        internal ViewPropertyAnimator(View view)
        {
            this.view = view;
        }

        public ViewPropertyAnimator Rotation(float value)
        {
            return this;
        }

        public ViewPropertyAnimator SetDuration(long duration)
        {
            return this;
        }

        public ViewPropertyAnimator SetInterpolator(ITimeInterpolator interpolator)
        {
            return this;
        }

        public ViewPropertyAnimator SetUpdateListener(ValueAnimator.IAnimatorUpdateListener listener)
        {
            this.listener = listener;
            return this;
        }

        public ViewPropertyAnimator TranslationX(float value)
        {
            return this;
        }

        public ViewPropertyAnimator TranslationY(float value)
        {
            translationY = value;
            return this;
        }

        public ViewPropertyAnimator WithStartAction(Java.Lang.IRunnable runnable)
        {
            startAction = runnable;
            return this;
        }

        public void Start()
        {
            Host.Post(() =>
            {
                startAction?.Run();
                if (translationY.HasValue)
                    view.TranslationY = translationY.Value;
                listener?.OnAnimationUpdate(ValueAnimator.OfFloat(0, 1));
            });
        }
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        internal Animation()
        {
        }

        public virtual bool FillAfter { get; set; }

        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        internal void End()
        {
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs());
        }

        public class AnimationEndEventArgs : EventArgs
        {
        }
    }

    public class AnimationUtils : Java.Lang.Object
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            return new Animation();
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        NotAlways = 2
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            return true;
        }
    }
}
