using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace MapCheck.Droid.Views.SearchView
{
    /// <summary>
    /// Search box over the toolbar. It stays hidden until its menu item or ShowSearch opens it,
    /// reports every change of its text to the query listener, and Back closes it.
    /// </summary>
    public class MaterialSearchView : FrameLayout, ITextWatcher, IMenuItemOnMenuItemClickListener
    {
        private readonly EditText searchEditText;
        private QueryTextListener queryTextListener;

        public MaterialSearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.search_view, this, true);
            searchEditText = FindViewById<EditText>(Resource.Id.searchEditText);
            searchEditText.AddTextChangedListener(this);
        }

        public void SetMenuItem(IMenuItem menuItem)
        {
            menuItem.SetOnMenuItemClickListener(this);
        }

        public void SetOnQueryTextListener(QueryTextListener listener)
        {
            queryTextListener = listener;
        }

        /// <summary>
        /// A new point at the end of the box, half way down; changing it changes nothing here.
        /// </summary>
        public Point GetRevealAnimationCenter()
        {
            return new Point(Width, Height / 2);
        }

        public void ShowSearch()
        {
            Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Closing empties the query, so the listener hears the cleared text.
        /// </summary>
        public void CloseSearch()
        {
            searchEditText.Text = string.Empty;
            ClearFocus();
            Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Closes the search if it is open; true when it was.
        /// </summary>
        public bool OnBackPressed()
        {
            if (Visibility != ViewStates.Visible)
            {
                return false;
            }

            CloseSearch();
            return true;
        }

        /// <summary>
        /// Hides the keyboard.
        /// </summary>
        public void ClearFocus()
        {
            var imm = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.NotAlways);
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            ShowSearch();
            return true;
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            if (queryTextListener == null)
            {
                return;
            }

            var text = s.ToString();
            if (text.Length == 0)
            {
                queryTextListener.OnQueryTextCleared();
            }
            queryTextListener.OnQueryTextChange(text);
        }

        public void AfterTextChanged(IEditable s)
        {
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        public class QueryTextListener
        {
            public Func<string, bool> OnQueryTextChange { get; }
            public Func<string, bool> OnQueryTextSubmit { get; }
            public Func<bool> OnQueryTextCleared { get; }

            public QueryTextListener(Func<string, bool> onQueryTextChange, Func<string, bool> onQueryTextSubmit, Func<bool> onQueryTextCleared)
            {
                OnQueryTextChange = onQueryTextChange;
                OnQueryTextSubmit = onQueryTextSubmit;
                OnQueryTextCleared = onQueryTextCleared;
            }
        }
    }
}
