// Stand-in for App Center Distribute written for this project: the user's answer to a release.
namespace Microsoft.AppCenter.Distribute
{
    public enum UpdateAction
    {
        Update,
        Postpone
    }
}
