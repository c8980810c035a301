/*
 * Registers, once per test process, the services the stores resolve: a log provider, a JSON
 * converter, a storage manager rooted at a temporary folder, a fixed test device and a
 * notification service.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Storage.Core;
using JalvaNex.Plugins.Storage.Local;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Plugin.Json;
using PelviDor.Mobile.Libraries.Logging;

namespace Resources.Tests
{
    /// <summary>
    /// What the app's setup registers before the stores are used, once for the test process: the
    /// app data folder comes from the Storage plugin, logging is switched off.
    /// </summary>
    internal static class TestEnvironment
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// A new Guid for each process gives every run an empty folder, so databases from earlier
        /// runs are never reused.
        /// </summary>
        public static string AppDataFolder { get; } = Path.Combine(Path.GetTempPath(), "resources-tests-app-" + Guid.NewGuid().ToString("N"));

        public static void EnsureInitialized()
        {
            // The lock makes concurrent first calls from test classes running in parallel register
            // only once.
            lock (_lock)
            {
                // A non-null provider means an earlier call already registered everything, so
                // later calls return at once.
                if (Mvx.IoCProvider != null)
                {
                    return;
                }
                MvxIoCProvider.Initialize();
                Mvx.IoCProvider.RegisterSingleton<IMvxLogProvider>(new MvxTextWriterLogProvider());
                Mvx.IoCProvider.RegisterType<IMvxJsonConverter, MvxJsonConverter>();
                // Rooting the storage manager here is why SQLiteStoreTests looks for the database
                // file under AppDataFolder.
                Mvx.IoCProvider.RegisterSingleton<IStorageManager>(new StorageManager(AppDataFolder));
                Mvx.IoCProvider.RegisterSingleton<IDevice>(new TestDevice());
                Mvx.IoCProvider.RegisterSingleton<INotificationService>(new NotificationService());
                LoggingManager.Instance.SetLogTypes("");
            }
        }

        /// <summary>
        /// Returns fixed values. Its device id is the same one ServerEffectsTests sends in its
        /// uploads, the memory query returns null and PlaySound does nothing.
        /// </summary>
        private sealed class TestDevice : IDevice
        {
            public string DeviceId => "PDA-00101-01";
            public string DeviceManufacturer => "Test";
            public string DeviceModel => "CT60";
            public string OSVersion => "10";
            public string OSArchitecture => "x64";
            public BatteryLevelEnum BatteryLevel => default;
            public int TimeZoneBias => 0;
            public Task<long?> GetAvailableVirtualMemoryAsync() => Task.FromResult<long?>(null);
            public void PlaySound(SoundTypeEnum soundType) { }
        }
    }
}
