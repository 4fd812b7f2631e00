/*
 * When the dialog it is attached to is dismissed, this cancels the Dexter permission request held
 * by the token it was given.
 */
using System;
using Android.Content;
using Com.Karumi.Dexter;

namespace MapCheck.Droid.Listeners
{
    public class PermissionDiologDimisListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
    {
        private IPermissionToken token;
        public PermissionDiologDimisListener(IPermissionToken token)
        {
            this.token = token;
        }

        public void OnDismiss(IDialogInterface dialog)
        {
            token.CancelPermissionRequest();
        }
    }
}
