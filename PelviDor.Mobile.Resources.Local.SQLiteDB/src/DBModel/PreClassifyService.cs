/*
 * Converts service pre-classification records, each pairing a service id with a franchise id,
 * between the business entity and rows of the PreClassifyServices table. RecordUID is the key and
 * the only field converted, from Guid to text and back.
 */
using JalvaNex.Plugins.Storage;
using JalvaNex.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("PreClassifyServices")]
    public class PreClassifyService : IConvertible<Business.Entities.Operation.PreClassifyService, PreClassifyService>
    {
        public string ServiceId { get; set; }
        public string FranchiseId { get; set; }
        /// <summary>
        /// Keyed by RecordUID, so the same ServiceId and FranchiseId pair may appear in more than
        /// one row.
        /// </summary>
        [PrimaryKey]
        public string RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        public PreClassifyService ConvertBusinessToDB(Business.Entities.Operation.PreClassifyService entity)
        {
            if (entity == null) return null;

            PreClassifyService DBEntity = new PreClassifyService
            {
                ServiceId = entity.ServiceId,
                FranchiseId = entity.FranchiseId,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion
            };

            return DBEntity;
        }

        /// <summary>
        /// Returns null for a null row; new Guid throws on a null or malformed RecordUID.
        /// </summary>
        public Business.Entities.Operation.PreClassifyService ConvertDBToBusiness(PreClassifyService entity)
        {
            if (entity == null) return null;

            Business.Entities.Operation.PreClassifyService businessEntity = new Business.Entities.Operation.PreClassifyService
            {
                ServiceId = entity.ServiceId,
                FranchiseId = entity.FranchiseId,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion
            };

            return businessEntity;
        }
    }
}
