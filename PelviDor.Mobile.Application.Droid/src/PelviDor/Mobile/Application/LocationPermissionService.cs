/*
 * Checks and requests the app's location permissions through EasyPermissions, acting on whichever
 * activity MvvmCross reports as the current top activity. The permission set depends on version.
 * When both the running OS and the app's target SDK are Q (Android 10) or later, background
 * location joins fine and coarse location. Otherwise only fine and coarse are used. On Android 11
 * and later targets the request is split in two, foreground first and background once foreground
 * is granted, so RequestLocationPermission has to be called twice to reach full access.
 */
using Android.Content;
using Android.OS;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using MvvmCross;
using MvvmCross.Platforms.Android;
using Pub.Devrel.Easypermissions;

namespace PelviDor.Mobile.Application
{
    public class LocationPermissionService : ILocationPermissionService
    {
        /// <summary>
        /// Request code handed to EasyPermissions; permission results delivered to the activity
        /// carry this value, so handlers must match on it.
        /// </summary>
        private int _requestLocationCode = 2;

        /// <summary>
        /// Returns true only when every permission in the version-dependent set is granted. On Q+
        /// that set includes background location, so a user who granted only foreground access gets
        /// false.
        /// </summary>
        public bool CheckLocationPermissionStatus()
        {
            var currentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

            // Both conditions must hold: an app targeting below Q keeps the two-permission set
            // even on a newer device.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q &&
                (int)currentActivity.Activity.ApplicationContext.ApplicationInfo.TargetSdkVersion >= (int)BuildVersionCodes.Q)
            {
                string[] permissions = { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessBackgroundLocation };

                return EasyPermissions.HasPermissions(currentActivity.Activity, permissions);

            }
            else
            {
                string[] permissions = { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation };

                return EasyPermissions.HasPermissions(currentActivity.Activity, permissions);
            }
        }

        /// <summary>
        /// Builds one PermissionRequest from the version-dependent permission list and hands it to
        /// EasyPermissions, which shows the system dialog, or the rationale first, over the current
        /// top activity.
        /// </summary>
        public void RequestLocationPermission(bool checkBeforeRequesting = false)
        {
            PermissionRequest permissionRequest;
            var currentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q &&
                (int)currentActivity.Activity.ApplicationContext.ApplicationInfo.TargetSdkVersion >= (int)BuildVersionCodes.Q)
            {
                string[] permissions = { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation, Android.Manifest.Permission.AccessBackgroundLocation };

                // From Android 11 background location is asked for on its own, once foreground location is granted.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.R &&
                    (int)currentActivity.Activity.ApplicationContext.ApplicationInfo.TargetSdkVersion >= (int)BuildVersionCodes.R)
                {
                    // For example, a first call with nothing granted asks for fine and coarse
                    // only, and a second call after the user grants them asks for background only.
                    permissions = EasyPermissions.HasPermissions(currentActivity.Activity, new[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation })
                        ? new[] { Android.Manifest.Permission.AccessBackgroundLocation }
                        : new[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation };
                }

                // Only the Q+ path sets a rationale and button labels, and those texts are literal
                // strings rather than localized texts.
                permissionRequest = new PermissionRequest.Builder(currentActivity.Activity, _requestLocationCode, permissions)
                    .SetRationale("app need some Permissions")
                    .SetPositiveButtonText("OK")
                    .SetNegativeButtonText("reject")
                    .Build();

            }
            else
            {
                string[] permissions = { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation };

                // Below Q the builder's default rationale and buttons are used.
                permissionRequest = new PermissionRequest.Builder(currentActivity.Activity, _requestLocationCode, permissions)
                    .Build();

            }

                EasyPermissions.RequestPermissions(
                    permissionRequest);
        }
    }
}
