/*
 * Plain data holder for a service category with two strings, a Guid and a byte array, all settable
 * and holding no logic.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    public class ServiceCategory
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }
    }
}
