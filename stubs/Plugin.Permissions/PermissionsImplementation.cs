// Stand-in for Plugin.Permissions written for this project: no one answers a permission prompt
// here, so each permission has the status that the host sets in Statuses (granted when unset);
// answers that reach OnRequestPermissionsResult (stubs/Plugin.Permissions/Droid) are kept there
// too.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public class PermissionsImplementation : IPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>
        /// The status of each permission, as the host or the system's answers set it; a
        /// permission that is not listed is granted.
        /// </summary>
        public ConcurrentDictionary<Permission, PermissionStatus> Statuses { get; } =
            new ConcurrentDictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(GetStatus(permission));
        }

        /// <summary>
        /// Answers at once with the statuses, as a person would who answers every prompt as the
        /// host has set.
        /// </summary>
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            return Task.FromResult(permissions.Distinct().ToDictionary(p => p, GetStatus));
        }

        private PermissionStatus GetStatus(Permission permission)
        {
            return Statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted;
        }
    }
}
