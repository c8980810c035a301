/*
 * Keeps operations recorded on the device as rows of the Operations table and converts them to and
 * from the business MobileOperation. Each field is copied unchanged except ID, a Guid on the
 * business side that is written as text with ToString and read back with Guid.Parse. Volumes is a
 * raw byte array, and the type and state are enum fields.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("Operations")]
    public sealed class MobileOperation : IConvertible<Business.Entities.Sync.MobileOperation, MobileOperation>
    {
		/// <summary>
		/// The operation's own ID text is the key, so each operation has at most one row.
		/// </summary>
		[PrimaryKey]
		public string ID { get; set; }
		public OperationTypeEnum OperationType { get; set; }
		public string Description { get; set; }
		public string GpsInformation { get; set; }
		public string Parameters { get; set; }
		public DateTime OperationTime { get; set; }
		public OperationStateEnum State { get; set; }
		public string Information { get; set; }
		public string Detail { get; set; }
		/// <summary>
		/// A byte array property, which sqlite-net stores as a BLOB column.
		/// </summary>
		public byte[] Volumes { get; set; }
		public string AuxId { get; set; }
		public int ImageIndex { get; set; }

        public MobileOperation ConvertBusinessToDB(Business.Entities.Sync.MobileOperation entity)
        {
            if (entity == null) return null;

            MobileOperation DBEntity = new MobileOperation
            {
                AuxId = entity.AuxId,
                Description = entity.Description,
                Detail = entity.Detail,
                GpsInformation = entity.GpsInformation,
                ID = entity.ID.ToString(),
                ImageIndex = entity.ImageIndex,
                Information = entity.Information,
                OperationTime = entity.OperationTime,
                OperationType = entity.OperationType,
                Parameters = entity.Parameters,
                State = entity.State,
                Volumes = entity.Volumes
            };

            return DBEntity;
        }

        /// <summary>
        /// Returns null for a null row. Guid.Parse accepts the hyphenated text that ToString
        /// produced, but a null ID throws ArgumentNullException and malformed text throws
        /// FormatException.
        /// </summary>
        public Business.Entities.Sync.MobileOperation ConvertDBToBusiness(MobileOperation entity)
        {
            if (entity == null) return null;

            Business.Entities.Sync.MobileOperation businessEntity = new Business.Entities.Sync.MobileOperation
            {
                AuxId = entity.AuxId,
                Description = entity.Description,
                Detail = entity.Detail,
                GpsInformation = entity.GpsInformation,
                ID = Guid.Parse(entity.ID),
                ImageIndex = entity.ImageIndex,
                Information = entity.Information,
                OperationTime = entity.OperationTime,
                OperationType = entity.OperationType,
                Parameters = entity.Parameters,
                State = entity.State,
                Volumes = entity.Volumes
            };

            return businessEntity;
        }
    }
}
