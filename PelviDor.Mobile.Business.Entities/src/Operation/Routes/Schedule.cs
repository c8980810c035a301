/*
 * Plain data for one scheduled route entry: route code and description, service and vehicle type
 * ids, predicted and previous entry and exit times, the previous security ribbon and licence
 * plate, stop, provider and working types, and sync fields. It has no logic and raises no change
 * notifications.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    public class Schedule
    {
        public int Id { get; set; }
        public string RouteCode { get; set; }
        public string RouteDescription { get; set; }
        public int ServiceTypeId { get; set; }
        public int VehicleTypeId { get; set; }
        public DateTime PredictedEnterDate { get; set; }
        /// <summary>
        /// Kept as text, unlike the DateTime fields around it, so any parsing into a time happens
        /// outside this type.
        /// </summary>
        public string PredictedExitTime { get; set; }
        public string PreviousSecurityRibbon { get; set; }
        public string PreviousLicensePlate { get; set; }

        /// <summary>
        /// Nullable, so it carries three states: true, false and not set.
        /// </summary>
        public bool? Active { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        public bool IsUnread { get; set; }

        public DateTime PreviousExitTime { get; set; }

        public DateTime EntryTime { get; set; }

        public StopTypeEnum StopType { get; set; }
        public ProviderTypeEnum ProviderType { get; set; }
        public WorkingTypeEnum WorkingType { get; set; }
        public DateTime DeliveryStopDate { get; set; }
        public String DubbingReason { get; set; }
        public String UserName { get; set; }                
    }
}
