/*
 * Plain data describing a service list: the profile parameter that allows it, drawer title, icon,
 * group, group order and counter colour, list title, order and filter, an analytics id, configs as
 * a string and sync fields.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Operation.ServiceLists
{
    public class ServiceListDefinition
    {
        public string Id { get; set; }
        public string AllowListProfileParameter { get; set; }
        public string DrawerTitle { get; set; }
        public string DrawerIcon { get; set; }
        public string DrawerGroup { get; set; }
        public int DrawerGroupOrder { get; set; }
        public string DrawerCounterColor { get; set; }
        public string ListTitle { get; set; }
        public int ListOrder { get; set; }
        public string ListFilter { get; set; }
        public string AnalyticsId { get; set; }
        public string Configs { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }
    }
}
