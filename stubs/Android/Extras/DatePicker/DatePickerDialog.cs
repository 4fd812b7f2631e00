// Stand-in for MaterialDateTimePicker's date dialog (Com.Wdullaer.Materialdatetimepicker.Date):
// Show makes it the open date picker; the user's date comes in through AndroidStub.DatePickers.
using System;
using AndroidStub;

namespace Com.Wdullaer.Materialdatetimepicker.Date
{
    public class DatePickerDialog : Java.Lang.Object
    {
        internal IOnDateSetListener Listener;
        internal DateTime Date;
        internal string Title;

        // monthOfYear is zero-based, as on Android.
        public static DatePickerDialog NewInstance(IOnDateSetListener callback, int year, int monthOfYear, int dayOfMonth)
        {
            return new DatePickerDialog { Listener = callback, Date = new DateTime(year, monthOfYear + 1, dayOfMonth) };
        }

        public virtual void SetThemeDark(bool themeDark)
        {
        }

        public virtual void SetTitle(string title)
        {
            Title = title;
        }

        public virtual void Show(global::Android.App.FragmentManager manager, string tag)
        {
            DatePickers.Open = this;
            Host.Out.WriteLine("DIALOG: " + DatePickers.Describe());
        }

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePickerDialog view, int year, int monthOfYear, int dayOfMonth);
        }
    }
}

namespace AndroidStub
{
    using Com.Wdullaer.Materialdatetimepicker.Date;

    // The open date picker, for the device's `screen` and `date YYYY MM DD` commands.
    public static class DatePickers
    {
        internal static DatePickerDialog Open;

        // "TITLE | YYYY-MM-DD | OK | Cancel", or null when no date picker is open.
        public static string Describe()
        {
            var dialog = Open;
            return dialog == null ? null : dialog.Title + " | " + dialog.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + " | OK | Cancel";
        }

        // The user picks the date (month 1-12) and taps OK; the listener gets Android's zero-based month.
        public static void SetDate(int year, int month, int day)
        {
            Host.Invoke(() =>
            {
                var dialog = Open ?? throw new InvalidOperationException("no date picker open");
                Open = null;
                dialog.Listener.OnDateSet(dialog, year, month - 1, day);
            });
        }
    }
}
