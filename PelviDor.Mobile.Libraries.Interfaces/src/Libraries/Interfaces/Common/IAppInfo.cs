/*
 * Contract for app and device information: a settable version string with its integer form, the
 * device, a files password and the running platform.
 */
using JalvaNex.Plugins.Device.Core;

namespace PelviDor.Mobile.Libraries.Interfaces.Common
{
    public interface IAppInfo
    {
        string AppVersion { get; set; }
        IDevice Device { get; }
        string FilesPassword { get; }
        PlatformEnum Platform { get; set; }

        int GetAppVersionAsInt();
    }

    public enum PlatformEnum
    {
        WindowsMobile,
        Android
    }
}
