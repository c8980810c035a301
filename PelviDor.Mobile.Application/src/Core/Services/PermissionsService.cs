/*
 * Checks and requests the four runtime permissions in _permissions through the CrossPermissions
 * plugin. CheckPermissionsStatusAsync queries them one by one. RequestPermissionsAsync can call it
 * first and skip the prompt when all four are already granted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Plugins.Notification;
using PelviDor.Mobile.Application.Core.Services.Analytics;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using MvvmCross;
using MvvmCross.Logging;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace PelviDor.Mobile.Application.Core.Services
{
    public class PermissionsService : IPermissionsService
    {
        #region Private members

        private INotificationService _notificationService;

        /// <summary>
        /// Both methods walk this same list, so a permission added here is both checked and
        /// requested.
        /// </summary>
        private readonly List<Permission> _permissions = new List<Permission>
        {
            Permission.Camera,
            Permission.Contacts,
            Permission.Phone,
            Permission.Storage
        };

        #endregion

        #region Protected properties

        /// <summary>
        /// Resolved from the MvvmCross IoC container on first access, then reused from the field on
        /// later accesses.
        /// </summary>
        protected INotificationService NotificationService => _notificationService ?? (_notificationService = Mvx.IoCProvider.Resolve<INotificationService>());

        #endregion

        #region Public methods

        public async Task<bool> CheckPermissionsStatusAsync()
        {
            foreach (var permission in _permissions)
            {
                // Awaited one at a time, and the loop stops at the first permission that is not
                // granted. With Camera granted and Contacts denied, it returns false after two
                // queries and never asks about Phone or Storage.
                var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);

                if (permissionStatus != PermissionStatus.Granted)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With checkBeforeRequesting set, the request runs only when some permission is not yet
        /// granted. Otherwise the method skips the request and returns true.
        /// </summary>
        public async Task<bool> RequestPermissionsAsync(bool checkBeforeRequesting=false)
        {
            try
            {
                var results = true;

                if (checkBeforeRequesting)
                {
                    results = !await CheckPermissionsStatusAsync();
                }

                if (results)
                {
                    // True only if every returned status is Granted; a single Denied or any other
                    // status makes the result false.
                    return (await CrossPermissions.Current.RequestPermissionsAsync(_permissions.ToArray())).All(r => r.Value == PermissionStatus.Granted);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged here, and control then falls through to return true, the
                // same result as when no request was needed.
                PelviDorCoreLog.Instance.Log(MvxLogLevel.Error, () => $"Error requesting permissions. {ex.Message}");
            }

            return true;
        }

        #endregion
    }
}
