// Stand-in for Plugin.Permissions written for this project: the Android half of
// PermissionsImplementation. The system's answers to a permission request are kept as the
// statuses of the permission groups they belong to.
using System.Collections.Generic;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class PermissionsImplementationExtensions
    {
        private static readonly Dictionary<string, Permission> _groups = new Dictionary<string, Permission>
        {
            { "android.permission.CAMERA", Permission.Camera },
            { "android.permission.READ_CONTACTS", Permission.Contacts },
            { "android.permission.WRITE_CONTACTS", Permission.Contacts },
            { "android.permission.GET_ACCOUNTS", Permission.Contacts },
            { "android.permission.READ_PHONE_STATE", Permission.Phone },
            { "android.permission.CALL_PHONE", Permission.Phone },
            { "android.permission.READ_CALL_LOG", Permission.Phone },
            { "android.permission.WRITE_CALL_LOG", Permission.Phone },
            { "android.permission.ADD_VOICEMAIL", Permission.Phone },
            { "android.permission.USE_SIP", Permission.Phone },
            { "android.permission.PROCESS_OUTGOING_CALLS", Permission.Phone },
            { "android.permission.READ_EXTERNAL_STORAGE", Permission.Storage },
            { "android.permission.WRITE_EXTERNAL_STORAGE", Permission.Storage }
        };

        /// <summary>
        /// A group is granted when every one of its permissions in the answer is granted.
        /// </summary>
        public static void OnRequestPermissionsResult(this PermissionsImplementation implementation,
            int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            var answers = new Dictionary<Permission, PermissionStatus>();
            for (var i = 0; i < permissions.Length && i < grantResults.Length; i++)
            {
                if (!_groups.TryGetValue(permissions[i], out var group))
                {
                    continue;
                }

                var status = grantResults[i] == Android.Content.PM.Permission.Granted
                    ? PermissionStatus.Granted
                    : PermissionStatus.Denied;
                if (!answers.TryGetValue(group, out var previous) || previous == PermissionStatus.Granted)
                {
                    answers[group] = status;
                }
            }

            foreach (var answer in answers)
            {
                implementation.Statuses[answer.Key] = answer.Value;
            }
        }
    }
}
