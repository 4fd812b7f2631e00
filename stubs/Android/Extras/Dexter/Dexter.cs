// Stand-in for the Dexter runtime-permission library (Com.Karumi.Dexter*): every permission asked
// for is granted, and the app's listener hears so on the main thread.
using System.Collections.Generic;
using Android.App;
using AndroidStub;
using Com.Karumi.Dexter.Listener;
using Com.Karumi.Dexter.Listener.Multi;

namespace Com.Karumi.Dexter
{
    public interface IDexterBuilderPermission
    {
        IDexterBuilderMultiPermissionListener WithPermissions(params string[] permissions);
    }

    public interface IDexterBuilderMultiPermissionListener
    {
        IDexterBuilder WithListener(IMultiplePermissionsListener listener);
    }

    public interface IDexterBuilder
    {
        IDexterBuilder WithErrorListener(IPermissionRequestErrorListener errorListener);

        void Check();
    }

    public interface IPermissionToken
    {
        void ContinuePermissionRequest();

        void CancelPermissionRequest();
    }

    public sealed class MultiplePermissionsReport : Java.Lang.Object
    {
    }

    public sealed class Dexter : Java.Lang.Object, IDexterBuilderPermission, IDexterBuilderMultiPermissionListener, IDexterBuilder
    {
        IMultiplePermissionsListener listener;

        public static IDexterBuilderPermission WithActivity(Activity activity) => new Dexter();

        /// <summary>
        /// The permissions are ignored, whereas Dexter asks the user for those not yet granted.
        /// </summary>
        public IDexterBuilderMultiPermissionListener WithPermissions(params string[] permissions) => this;

        public IDexterBuilder WithListener(IMultiplePermissionsListener listener)
        {
            this.listener = listener;
            return this;
        }

        public IDexterBuilder WithErrorListener(IPermissionRequestErrorListener errorListener) => this;

        public void Check()
        {
            // The listener hears an empty report, unlike Dexter, whose report lists granted and
            // denied permissions.
            Host.Post(() => listener.OnPermissionsChecked(new MultiplePermissionsReport()));
        }
    }
}

namespace Com.Karumi.Dexter.Listener
{
    public sealed class DexterError : Java.Lang.Object
    {
    }

    public sealed class PermissionRequest : Java.Lang.Object
    {
    }

    public interface IPermissionRequestErrorListener
    {
        void OnError(DexterError error);
    }
}

namespace Com.Karumi.Dexter.Listener.Multi
{
    public interface IMultiplePermissionsListener
    {
        void OnPermissionRationaleShouldBeShown(IList<PermissionRequest> permissions, Com.Karumi.Dexter.IPermissionToken token);

        void OnPermissionsChecked(MultiplePermissionsReport report);
    }
}
