/*
 * Handles Dexter multi-permission callbacks. When a rationale would be shown, it continues the
 * request at once without showing one, and it ignores the final report.
 */
using System;
using System.Collections.Generic;
using Com.Karumi.Dexter;
using Com.Karumi.Dexter.Listener;
using Com.Karumi.Dexter.Listener.Multi;

namespace MapCheck.Droid.Listeners
{
    public class PermissionListener : Java.Lang.Object, IMultiplePermissionsListener
    {
        public void OnPermissionRationaleShouldBeShown(IList<PermissionRequest> p0, IPermissionToken token)
        {
            token.ContinuePermissionRequest();
        }

        public void OnPermissionsChecked(MultiplePermissionsReport p0)
        {

        }
    }

}
