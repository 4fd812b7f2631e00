// Stand-in for the MaterialSpinner widget (FR.Ganfra.Materialspinner): a Spinner that can show an
// error text below itself.
using Android.Content;
using Android.Util;
using Android.Widget;

namespace FR.Ganfra.Materialspinner
{
    public class MaterialSpinner : Spinner
    {
        public MaterialSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Error { get; set; }

        internal override string Describe()
        {
            return base.Describe() + (string.IsNullOrEmpty(Error) ? "" : " error=\"" + Error + "\"");
        }
    }
}
