/*
 * Maps a service list definition between the business entity and a row of the
 * ServiceListDefinitions table keyed by the text Id. The two conversions mirror each other field
 * for field, so a definition converted to a row and back keeps the same values. The RowVersion
 * array is shared rather than cloned. Null input gives null output in both directions, and no
 * field is parsed, validated or defaulted.
 */
using System;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("ServiceListDefinitions")]
    public class ServiceListDefinition : IConvertible<Mobile.Business.Entities.Operation.ServiceLists.ServiceListDefinition, ServiceListDefinition>
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string AllowListProfileParameter { get; set; }

        public string DrawerTitle { get; set; }

        public string DrawerIcon { get; set; }

        public string DrawerGroup { get; set; }

        /// <summary>
        /// DrawerGroupOrder and ListOrder are plain integers copied unchanged, and no ordering is
        /// applied to them here.
        /// </summary>
        public int DrawerGroupOrder { get; set; }

        public string DrawerCounterColor { get; set; }

        public string ListTitle { get; set; }

        public int ListOrder { get; set; }

        public string ListFilter { get; set; }

        public string AnalyticsId { get; set; }

        /// <summary>
        /// Configs is a single text column copied verbatim, and nothing here splits or validates
        /// it.
        /// </summary>
        public string Configs { get; set; }

        /// <summary>
        /// RecordUID is a Guid on both sides, so no text conversion is needed, unlike in Schedule
        /// and ServiceCategory.
        /// </summary>
        public Guid RecordUID { get; set; }

        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Returns a new row built only from the argument. The instance the method is called on is
        /// not read, so any instance, even an empty one, can serve as the converter.
        /// </summary>
        public ServiceListDefinition ConvertBusinessToDB(Mobile.Business.Entities.Operation.ServiceLists.ServiceListDefinition entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new ServiceListDefinition
            {
                AllowListProfileParameter = entity.AllowListProfileParameter,
                DrawerGroup = entity.DrawerGroup,
                DrawerGroupOrder = entity.DrawerGroupOrder,
                DrawerIcon = entity.DrawerIcon,
                DrawerTitle = entity.DrawerTitle,
                DrawerCounterColor = entity.DrawerCounterColor,
                Id = entity.Id,
                AnalyticsId = entity.AnalyticsId,
                ListFilter = entity.ListFilter,
                ListOrder = entity.ListOrder,
                ListTitle = entity.ListTitle,
                Configs = entity.Configs,
                RecordUID = entity.RecordUID,
                RowVersion = entity.RowVersion
            };
        }

        public Mobile.Business.Entities.Operation.ServiceLists.ServiceListDefinition ConvertDBToBusiness(ServiceListDefinition entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new Mobile.Business.Entities.Operation.ServiceLists.ServiceListDefinition
            {
                AllowListProfileParameter = entity.AllowListProfileParameter,
                DrawerGroup = entity.DrawerGroup,
                DrawerGroupOrder = entity.DrawerGroupOrder,
                DrawerIcon = entity.DrawerIcon,
                DrawerTitle = entity.DrawerTitle,
                DrawerCounterColor = entity.DrawerCounterColor,
                Id = entity.Id,
                AnalyticsId = entity.AnalyticsId,
                ListFilter = entity.ListFilter,
                ListOrder = entity.ListOrder,
                ListTitle = entity.ListTitle,
                Configs = entity.Configs,
                RecordUID = entity.RecordUID,
                RowVersion = entity.RowVersion
            };
        }
    }
}
