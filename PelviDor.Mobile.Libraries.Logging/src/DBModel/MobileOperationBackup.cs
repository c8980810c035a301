/*
 * Flat record that copies one mobile sync operation: device, franchise and user identifiers,
 * operation type and state taken from the sync entities, timing, GPS text, parameters and raw
 * bytes in Volumes.
 */
using PelviDor.Mobile.Business.Entities.Sync;
using System;

namespace PelviDor.Mobile.Libraries.Logging.DBModel
{
    public class MobileOperationBackup
    {
        public string DeviceID { get; set; }
        public string FranchiseID { get; set; }
        public string UserID { get; set; }
        /// <summary>
        /// Unlike Log.Id, this ID carries no PrimaryKey attribute.
        /// </summary>
        public Guid ID { get; set; }
        public OperationTypeEnum OperationType { get; set; }
        public string Description { get; set; }
        public string GpsInformation { get; set; }
        public string Parameters { get; set; }
        public DateTime OperationTime { get; set; }
        public OperationStateEnum State { get; set; }
        public string Information { get; set; }
        public string Detail { get; set; }
        public byte[] Volumes { get; set; }
        public int ImageIndex { get; set; }
        public string AuxId { get; set; }
        public bool HasBackup { get; set; }
    }
}
