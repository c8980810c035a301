/*
 * Maps a service list configuration between the business entity and a row of the
 * ServiceListConfigs table keyed by the text Id. Both conversions return null for a null argument
 * and otherwise copy all five fields unchanged. Unlike the Schedule and ServiceCategory models,
 * RecordUID stays a Guid here rather than text.
 */
using System;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("ServiceListConfigs")]
    public class ServiceListConfig : IConvertible<Mobile.Business.Entities.Operation.ServiceLists.ServiceListConfig, ServiceListConfig>
    {
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// Command and Parameters are held as opaque strings, and neither method parses them.
        /// </summary>
        public string Command { get; set; }

        public string Parameters { get; set; }

        public Guid RecordUID { get; set; }

        /// <summary>
        /// RowVersion is copied by reference, so the converted object and its source share one byte
        /// array.
        /// </summary>
        public byte[] RowVersion { get; set; }

        public ServiceListConfig ConvertBusinessToDB(Mobile.Business.Entities.Operation.ServiceLists.ServiceListConfig entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new ServiceListConfig
            {
                Id = entity.Id,
                Command = entity.Command,
                Parameters = entity.Parameters,
                RecordUID = entity.RecordUID,
                RowVersion = entity.RowVersion
            };
        }

        public Mobile.Business.Entities.Operation.ServiceLists.ServiceListConfig ConvertDBToBusiness(ServiceListConfig entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new Mobile.Business.Entities.Operation.ServiceLists.ServiceListConfig
            {
                Id = entity.Id,
                Command = entity.Command,
                Parameters = entity.Parameters,
                RecordUID = entity.RecordUID,
                RowVersion = entity.RowVersion
            };
        }
    }
}
