/*
 * Backs a tabbed ViewPager with fragments and their titles held in two parallel lists. AddFragment
 * appends to both lists, so index i names fragment i, and the page count, item lookup and tab
 * titles all read by that same index.
 */
using Android.Support.V4.App;
using Android.Views;
using System.Collections.Generic;

namespace MapCheck.Droid.Adapters
{
    public class TabCheckupAdapter : FragmentPagerAdapter
    {
        public List<Android.Support.V4.App.Fragment> Fragments { get; set; }

        public List<string> FragmentNames { get; set; }

        public TabCheckupAdapter(FragmentManager sfm) : base(sfm)
        {
            this.Fragments = new List<Android.Support.V4.App.Fragment>();
            this.FragmentNames = new List<string>();
        }

        public override int Count => Fragments.Count;

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            return Fragments[position];
        }

        public void AddFragment(Android.Support.V4.App.Fragment fragment, string name)
        {
            Fragments.Add(fragment);
            FragmentNames.Add(name);
        }

        public string GetNameFragmentByIndex(int index)
        {
            var name = FragmentNames[index];
            return name;
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // Tab titles come from FragmentNames, wrapped as a Java string because this override
            // returns an ICharSequence.
            return new Java.Lang.String(FragmentNames[position]);
        }
    }
}
