/*
 * Maps a route schedule between the business entity and a row in a local SQLite table. No Table
 * attribute is given, so the table takes the class name. Both conversion methods build a fresh
 * object from their argument only and ignore the instance they are called on. Both return null for
 * a null argument. Every field is copied as is except RecordUID, which is stored as text and
 * parsed back into a Guid.
 */
using System;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    public class Schedule : IConvertible<Mobile.Business.Entities.Operation.Routes.Schedule, Schedule>
    {
        public int Id { get; set; }
        public string RouteCode { get; set; }
        public string RouteDescription { get; set; }
        public int ServiceTypeId { get; set; }
        public int VehicleTypeId { get; set; }
        public DateTime PredictedEnterDate { get; set; }
        public string PredictedExitTime { get; set; }
        public string PreviousSecurityRibbon { get; set; }
        public string PreviousLicensePlate { get; set; }
        public bool? Active { get; set; }

        /// <summary>
        /// RecordUID, not Id, is the primary key, so rows are keyed by the Guid text and Id is an
        /// ordinary column whose values may repeat.
        /// </summary>
        [PrimaryKey]
        public string RecordUID { get; set; }

        /// <summary>
        /// RowVersion is assigned by reference in both conversions, so the business object and the
        /// row share one array.
        /// </summary>
        public byte[] RowVersion { get; set; }
        public bool IsUnread { get; set; }
        public DateTime PreviousExitTime { get; set; }
        public DateTime EntryTime { get; set; }
        public string UserName { get; set; }

        public Schedule ConvertBusinessToDB(Mobile.Business.Entities.Operation.Routes.Schedule entity)
        {
            if (entity == null)
            {
                return null;
            }

            // RecordUID is written with ToString, and the Guid string constructor in
            // ConvertDBToBusiness reads that text back into the same value.
            return new Schedule
            {
                Active = entity.Active,
                Id = entity.Id,
                IsUnread = entity.IsUnread,
                PredictedEnterDate = entity.PredictedEnterDate,
                PredictedExitTime = entity.PredictedExitTime,
                PreviousLicensePlate = entity.PreviousLicensePlate,
                PreviousSecurityRibbon = entity.PreviousSecurityRibbon,
                RecordUID = entity.RecordUID.ToString(),
                RouteCode = entity.RouteCode,
                RouteDescription = entity.RouteDescription,
                RowVersion = entity.RowVersion,
                ServiceTypeId = entity.ServiceTypeId,
                VehicleTypeId = entity.VehicleTypeId,
                PreviousExitTime = entity.PreviousExitTime,
                EntryTime = entity.EntryTime,
                UserName = entity.UserName
            };
        }

        public Mobile.Business.Entities.Operation.Routes.Schedule ConvertDBToBusiness(Schedule entity)
        {
            if (entity == null)
            {
                return null;
            }

            // new Guid on RecordUID throws ArgumentNullException when the stored text is null and
            // FormatException when it is not in a Guid format, so each row must carry a valid
            // RecordUID.
            return new Mobile.Business.Entities.Operation.Routes.Schedule
            {
                Active = entity.Active,
                Id = entity.Id,
                IsUnread = entity.IsUnread,
                PredictedEnterDate = entity.PredictedEnterDate,
                PredictedExitTime = entity.PredictedExitTime,
                PreviousLicensePlate = entity.PreviousLicensePlate,
                PreviousSecurityRibbon = entity.PreviousSecurityRibbon,
                RecordUID = new Guid(entity.RecordUID),
                RouteCode = entity.RouteCode,
                RouteDescription = entity.RouteDescription,
                RowVersion = entity.RowVersion,
                ServiceTypeId = entity.ServiceTypeId,
                VehicleTypeId = entity.VehicleTypeId,
                PreviousExitTime = entity.PreviousExitTime,
                EntryTime = entity.EntryTime,
                UserName = entity.UserName
            };
        }
    }
}
