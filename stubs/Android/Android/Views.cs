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
using AndroidStub;

namespace Android.Views
{
    using Animation = Android.Views.Animations.Animation;

    public enum ViewStates
    {
        Visible = 0,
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

        /// <summary>
        /// Always 0 in this stub, unlike Android, where it gives the height measured at layout.
        /// </summary>
        public int Height
        {
            get { return 0; }
        }

        /// <summary>
        /// Always 0 in this stub, unlike Android, where it gives the width measured at layout.
        /// </summary>
        public int Width
        {
            get { return 0; }
        }

        public virtual IBinder WindowToken
        {
            // Always null in this stub, while Android gives the token of the window the view is
            // attached to.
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

        /// <summary>
        /// Always 0 in this stub, even after TranslationY is set, unlike Android, which returns the
        /// top plus TranslationY.
        /// </summary>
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
            // Ends after a fixed 300 ms whatever the animation is, while Android runs it for its
            // own duration.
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

        /// <summary>
        /// Does nothing in this stub, while Android runs the group's layout animation.
        /// </summary>
        public virtual void StartLayoutAnimation()
        {
        }

        /// <summary>
        /// Ignored in this stub, while Android records the flag and passes it on to the parents.
        /// </summary>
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

            /// <summary>
            /// The sizes are dropped here, while Android keeps them in Width and Height.
            /// </summary>
            public LayoutParams(int width, int height)
            {
            }
        }
    }

    /// <summary>Builds views from the app's Resources/layout XML: views by tag name, ids by name.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        /// <summary>The view classes a tag can name (Android's, the support libraries' and the app's), by simple name.</summary>
        private static readonly Lazy<Dictionary<string, Type>> viewTypes = new Lazy<Dictionary<string, Type>>(() =>
            new[] { typeof(View).Assembly, Host.AppAssembly }
                .SelectMany(a => a.GetTypes())
                .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && !t.IsNested)
                .ToDictionary(t => t.Name));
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
            var view = Build(Res.Xml(resource));
            if (attachToRoot && root != null)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private View Build(XElement e)
        {
            var tag = e.Name.LocalName;
            // Only the simple class name is matched, and an unknown tag throws a dictionary lookup
            // error rather than Android's InflateException.
            var type = viewTypes.Value[tag.Substring(tag.LastIndexOf('.') + 1)];
            var view = (View)Activator.CreateInstance(type, context, new XmlAttrs { Element = e });
            Apply(view, e);
            if (view is ViewGroup group)
            {
                foreach (var child in e.Elements())
                    group.AddView(Build(child));
            }
            return view;
        }

        /// <summary>The XML attributes a user can see or the code reads.</summary>
        private static void Apply(View view, XElement e)
        {
            // Attributes not read below are ignored, and a background can only be a color, while
            // Android applies every attribute and also takes drawable references.
            string a;
            if ((a = Res.Attr(e, "id")) != null)
                view.Id = Res.Id(a);
            if (Res.Attr(e, "visibility") == "gone")
                view.Visibility = ViewStates.Gone;
            view.LayoutGravity = Res.Attr(e, "layout_gravity");
            if ((a = Res.Attr(e, "background")) != null)
                view.Background = new ColorDrawable(Android.Graphics.Color.ParseColor(a));
            if ((a = Res.Attr(e, "src")) != null)
                view.ImageRes = Res.Ref(a);
            if (view is Android.Widget.TextView text)
            {
                if ((a = Res.Attr(e, "text")) != null)
                    text.SetText(a);
                text.Hint = Res.Attr(e, "hint");
                if (Res.Attr(e, "inputType") == "textPassword")
                    text.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
            }
        }

        internal class XmlAttrs : Android.Util.IAttributeSet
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
        public IMenuItemOnMenuItemClickListener Listener;

        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener)
        {
            Listener = menuItemClickListener;
            return this;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        public virtual void Inflate(int menuRes, IMenu menu)
        {
            // Only top-level items with their id and title are read, while Android also builds
            // groups, submenus, icons and the other item attributes.
            foreach (var e in Res.Xml(menuRes).Elements())
                ((Menu)menu).Items.Add(new MenuItem { ItemId = Res.Id(Res.Attr(e, "id")), Title = Res.Attr(e, "title") });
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
        public MotionEventActions Action { get; }
        public float RawX { get; }
        public float RawY { get; }
    }

    public sealed class VelocityTracker : Java.Lang.Object
    {
        public static VelocityTracker Obtain()
        {
            return new VelocityTracker();
        }

        public float YVelocity
        {
            // Always 0 here, and AddMovement keeps nothing, while Android computes the speed from
            // the movements it was given.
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
            // Fixed here, while Android scales these limits to the screen density.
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
        private Java.Lang.Runnable startAction;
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

        public ViewPropertyAnimator WithStartAction(Java.Lang.Runnable runnable)
        {
            startAction = runnable;
            return this;
        }

        public void Start()
        {
            // Rotation, TranslationX, the duration and the interpolator are ignored, and on the
            // next post the view jumps to the end value, with the listener called once on a new
            // animator instead of on every frame.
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
            // The id is ignored and a plain Animation comes back, while Android loads the
            // animation resource.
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
            // Does nothing and always gives true here.
            return true;
        }
    }
}
