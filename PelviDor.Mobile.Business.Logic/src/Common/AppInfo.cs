/*
 * Holds app-wide platform and version details for one device, derives FilesPassword from the
 * device id, and turns the version string into an integer through GetVersionAsInt.
 */
using System;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Plugins.Device.Core;

namespace PelviDor.Mobile.Business.Logic.Common
{
    public class AppInfo : IAppInfo
    {
        
        public PlatformEnum Platform { get; set; } = PlatformEnum.Android;

        public string FilesPassword => Device.DeviceId;

        public IDevice Device { get; }

        public string AppVersion { get; set; } = "";

        public AppInfo(IDevice device)
        {
            Device = device ?? throw new ArgumentNullException(nameof(device));
        }

        public int GetAppVersionAsInt()
        {
            return AppVersion.GetVersionAsInt();
        }
    }
}
