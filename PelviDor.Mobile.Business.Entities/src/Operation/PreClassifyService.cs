/*
 * Plain data holder pairing a service and franchise identifier with a record GUID and row-version
 * bytes.
 */
namespace PelviDor.Mobile.Business.Entities.Operation
{
    using System;

    public class PreClassifyService
    {
        public string ServiceId { get; set; }
        public string FranchiseId { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }
    }
}
