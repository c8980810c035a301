// Stand-in for Plugin.Permissions written for this project: the permission groups that are used.
namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Contacts,
        Phone,
        Storage
    }
}
