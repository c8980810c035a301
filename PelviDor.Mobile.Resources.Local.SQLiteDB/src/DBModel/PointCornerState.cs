/*
 * Stores the states a point corner can take in the PointCornerStates table and converts them to
 * and from the business PointCornerState. Id is a string on both sides and passes through
 * unchanged. Only RecordUid is converted, from Guid to text and back, while the action code,
 * order, source flag and code are copied as they are.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("PointCornerStates")]
    public class PointCornerState : IConvertible<Business.Entities.Operation.PointCorners.PointCornerState, PointCornerState>
    {
        /// <summary>
        /// The key is the Id string copied from the business entity as is, not a generated value,
        /// so whoever builds the entity decides uniqueness.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }
        public string PointType { get; set; }
        public int Action { get; set; }
        public string Description { get; set; }
        public bool Source { get; set; }
        public int Order { get; set; }
        public string G3Code { get; set; }
        public string RecordUid { get; set; }
        public byte[] Rowversion { get; set; }
 
        public PointCornerState ConvertBusinessToDB(Business.Entities.Operation.PointCorners.PointCornerState entity)
        {
            if (entity == null) return null;

            PointCornerState DBEntity = new PointCornerState
            {
                Action = entity.Action,
                Description = entity.Description,
                G3Code = entity.G3Code,
                Id = entity.Id,
                Order = entity.Order,
                PointType = entity.PointType,
                RecordUid = entity.RecordUid.ToString(),
                Rowversion = entity.Rowversion,
                Source = entity.Source
        };

            return DBEntity;
        }

        /// <summary>
        /// Null in gives null out; otherwise new Guid needs RecordUid to be valid Guid text and
        /// throws on null or malformed text.
        /// </summary>
        public Business.Entities.Operation.PointCorners.PointCornerState ConvertDBToBusiness(PointCornerState entity)
        {
            if (entity == null) return null;

            Business.Entities.Operation.PointCorners.PointCornerState businessEntity = new Business.Entities.Operation.PointCorners.PointCornerState
            {
                Action = entity.Action,
                Description = entity.Description,
                G3Code = entity.G3Code,
                Id = entity.Id,
                Order = entity.Order,
                PointType = entity.PointType,
                RecordUid = new Guid(entity.RecordUid),
                Rowversion = entity.Rowversion,
                Source = entity.Source
            };

            return businessEntity;
        }
    }
}
