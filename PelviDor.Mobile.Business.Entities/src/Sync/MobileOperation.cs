using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// An operation done on the device, kept until it is uploaded; Parameters holds its model as
    /// JSON.
    /// </summary>
    public class MobileOperation
    {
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
        public string AuxId { get; set; }
        public int ImageIndex { get; set; }
    }
}
