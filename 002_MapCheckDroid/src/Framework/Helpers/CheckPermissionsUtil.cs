/*
 * Checks one runtime permission through the cross-platform Permissions plugin and asks the user
 * for it whenever it is not already granted.
 */
using System.Threading.Tasks;

using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace MapCheck.Droid.Framework.Helpers
{
    public class CheckPermissionsUtil
    {
        public static async Task<PermissionStatus> SetCheckPermissions(Permission permission)
        {
            var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            bool isDisPermission = false;
            if(permissionStatus == PermissionStatus.Denied)
            {
                isDisPermission = true; 
            }
            // Any status other than Granted, Denied included, triggers a request. The value
            // returned is the status read before that request, so a caller still sees Denied even
            // if the user grants it in the dialog.
            if (isDisPermission || permissionStatus != PermissionStatus.Granted) 
            {
                await CrossPermissions.Current.RequestPermissionsAsync(new Plugin.Permissions.Abstractions.Permission[] { permission });
            }
            return permissionStatus;
        }
    }
}
