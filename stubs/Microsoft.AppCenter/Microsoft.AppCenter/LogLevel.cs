// Stand-in for the App Center SDK written for this project: the SDK's log level.
namespace Microsoft.AppCenter
{
    public enum LogLevel
    {
        Info
    }
}
