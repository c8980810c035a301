/*
 * One statistic row: date, value as text, description, display order, last update and sync fields.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    public class Statistic
    {
        public Guid RecordUID { get; set; }
        public DateTime Date { get; set; }
        public String Value { get; set; }
        public String Description { get; set; }
        public Int32 Order { get; set; }
        public DateTime LastUpdate { get; set; }
        public Byte[] RowVersion { get; set; }
    }
}
