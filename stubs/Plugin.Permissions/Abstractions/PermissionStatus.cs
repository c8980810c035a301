// Stand-in for Plugin.Permissions written for this project: the answer for a permission.
namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Denied,
        Granted
    }
}
