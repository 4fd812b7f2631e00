/*
 * Provides a modal dialog that the back button cannot close, so it stays on screen until the code
 * that showed it dismisses it; it relies on the constructors of Android's Dialog.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
namespace MapCheck.Droid.Views
{
    public class LoadDialog : Dialog
    {
        public LoadDialog(Context context) : base(context)
        {
        }

        public LoadDialog(Context context, int themeResId) : base(context, themeResId)
        {
        }

        /// <summary>
        /// This is the constructor Xamarin uses to wrap an existing Java instance through its JNI
        /// handle.
        /// </summary>
        protected LoadDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected LoadDialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : base(context, cancelable, cancelListener)
        {
        }

        protected LoadDialog(Context context, bool cancelable, EventHandler cancelHandler) : base(context, cancelable, cancelHandler)
        {
        }

        public override void OnBackPressed()
        {
            //Not doing anything intentionally due to the fact that back press is not allowed while loading something
        }
    }
}
