/*
 * Maps point corners between the business PointCorner and rows of the PointCorners table. Id and
 * RecordUid are Guids in the business entity and text in the row, each converted with ToString
 * going in and new Guid coming out. Type, code, name and the root type and code are copied as
 * strings.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("PointCorners")]
    public class PointCorner : IConvertible<Business.Entities.Operation.PointCorners.PointCorner, PointCorner>
    {
        /// <summary>
        /// Keyed by the Id text, so a corner's Guid identifies its row.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }
        public string Type { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string RootType { get; set; }
        public string RootCode { get; set; }
        public string RecordUid { get; set; }
        public byte[] Rowversion { get; set; }

        public PointCorner ConvertBusinessToDB(Business.Entities.Operation.PointCorners.PointCorner entity)
        {
            if (entity == null)
                return null;

            var dbEntity = new PointCorner
            {
                Code = entity.Code,
                Id = entity.Id.ToString(),
                Name = entity.Name,
                RootCode = entity.RootCode,
                RootType = entity.RootType,
                Type = entity.Type,
                RecordUid = entity.RecordUid.ToString(),
                Rowversion = entity.Rowversion
            };

            return dbEntity;
        }

        /// <summary>
        /// Both Id and RecordUid must be valid Guid text; if either is null or malformed, new Guid
        /// throws and the conversion fails.
        /// </summary>
        public Business.Entities.Operation.PointCorners.PointCorner ConvertDBToBusiness(PointCorner entity)
        {
            if (entity == null)
                return null;

            Business.Entities.Operation.PointCorners.PointCorner businessEntity = new Business.Entities.Operation.PointCorners.PointCorner
            {
                Code = entity.Code,
                Id = new Guid(entity.Id),
                Name = entity.Name,
                RootCode = entity.RootCode,
                RootType = entity.RootType,
                Type = entity.Type,
                RecordUid = new Guid(entity.RecordUid),
                Rowversion = entity.Rowversion
            };

            return businessEntity;
        }
    }
}
