using System.Threading.Tasks;

namespace JalvaNex.Plugins.Device.Core
{
    /// <summary>
    /// The device the app runs on: its identity, model and system, its battery, and the sounds it
    /// plays.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// The device's own identifier, the same on every start of the app.
        /// </summary>
        string DeviceId { get; }

        string DeviceManufacturer { get; }

        string DeviceModel { get; }

        /// <summary>
        /// The system's version as the number of its API level, as "29".
        /// </summary>
        string OSVersion { get; }

        string OSArchitecture { get; }

        BatteryLevelEnum BatteryLevel { get; }

        /// <summary>
        /// Minutes to add to the local time to get UTC: -120 at GMT+2.
        /// </summary>
        int TimeZoneBias { get; }

        /// <summary>
        /// The memory still available to the app, in bytes; null when it cannot be known.
        /// </summary>
        Task<long?> GetAvailableVirtualMemoryAsync();

        void PlaySound(SoundTypeEnum soundType);
    }
}
