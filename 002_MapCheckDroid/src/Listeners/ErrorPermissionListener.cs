/*
 * Receives errors from Dexter permission requests and ignores them.
 */
using System;
using Com.Karumi.Dexter.Listener;

namespace MapCheck.Droid.Listeners
{
    public class ErrorPermissionListener : Java.Lang.Object, IPermissionRequestErrorListener
    {
        public void OnError(DexterError p0)
        {

        }
    }
}
