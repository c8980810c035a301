/*
 * Plain data for one list config entry: id, a command, its parameters as one string, and sync
 * fields.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Operation.ServiceLists
{
    public class ServiceListConfig
    {
        public string Id { get; set; }
        public string Command { get; set; }
        public string Parameters { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }
    }
}
