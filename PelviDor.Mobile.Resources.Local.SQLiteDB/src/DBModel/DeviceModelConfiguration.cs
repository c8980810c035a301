/*
 * Converts a device model's configuration (maker, model, barcode reader engine and its parameters,
 * custom keys) between the business entity and a sqlite-net row. Each field is copied unchanged
 * except RecordUID, which is a Guid on the business side and its string form here. Without a Table
 * attribute, sqlite-net names the table after the class.
 */
using JalvaNex.Plugins.Device;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    public class DeviceModelConfiguration : IConvertible<Business.Entities.Common.DeviceModelConfiguration, DeviceModelConfiguration>
    {
		public string Manufacturer { get; set; }
		public string Model { get; set; }
		public string BarcodeReaderEngine { get; set; }
		public string BarcodeReaderEngineParameters { get; set; }
		public string CustomKeys { get; set; }
		/// <summary>
		/// Rows are keyed by the RecordUID text rather than by manufacturer and model, so two rows
		/// may describe the same device model as long as their RecordUIDs differ.
		/// </summary>
		[PrimaryKey]
		public string RecordUID { get; set; }
		public byte[] RowVersion { get; set; }

        public DeviceModelConfiguration ConvertBusinessToDB(Business.Entities.Common.DeviceModelConfiguration entity)
        {
            if (entity == null) return null;

            DeviceModelConfiguration DBEntity = new DeviceModelConfiguration
            {
                BarcodeReaderEngine = entity.BarcodeReaderEngine,
                BarcodeReaderEngineParameters = entity.BarcodeReaderEngineParameters,
                CustomKeys = entity.CustomKeys,
                Manufacturer = entity.Manufacturer,
                Model = entity.Model,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion
            };

            return DBEntity;
        }

        /// <summary>
        /// Returns null for a null row; otherwise new Guid throws if RecordUID is null or not valid
        /// Guid text.
        /// </summary>
        public Business.Entities.Common.DeviceModelConfiguration ConvertDBToBusiness(DeviceModelConfiguration entity)
        {
            if (entity == null) return null;

            Business.Entities.Common.DeviceModelConfiguration businessEntity = new Business.Entities.Common.DeviceModelConfiguration
            {
                BarcodeReaderEngine = entity.BarcodeReaderEngine,
                BarcodeReaderEngineParameters = entity.BarcodeReaderEngineParameters,
                CustomKeys = entity.CustomKeys,
                Manufacturer = entity.Manufacturer,
                Model = entity.Model,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion
            };

            return businessEntity;
        }
    }
}
