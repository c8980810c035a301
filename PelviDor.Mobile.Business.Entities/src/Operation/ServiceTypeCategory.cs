/*
 * Plain data for a service type category: id, name and sync fields.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    public class ServiceTypeCategory
    {
        public String ID { get; set; }
        public String Name { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }
    }
}
