using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Last known position of a user; GpsInformation is "latitude;longitude" in invariant culture.
    /// </summary>
    public class GpsInfo
    {
        public string UserId { get; set; }
        public string Username { get; set; }
        public string GpsInformation { get; set; }
        public DateTime LastSyncTime { get; set; }
        public string DeviceModel { get; set; }
        public string ESN { get; set; }
    }
}
