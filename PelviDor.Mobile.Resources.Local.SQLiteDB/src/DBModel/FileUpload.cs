/*
 * Holds one queued file upload as a row of the FileUploads table and converts it to and from the
 * business FileUpload. Id and OperationId are Guids in the business entity and strings in the row,
 * written with ToString and read back with new Guid. The state and upload type enums, the two
 * dates and the file name pass through as they are.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("FileUploads")]
    public sealed class FileUpload : IConvertible<Business.Entities.Sync.FileUpload, FileUpload>
    {
		[PrimaryKey]
		public string Id { get; set; }
		public string FileName { get; set; }
		/// <summary>
		/// sqlite-net stores enum members by their integer value unless the enum is marked to store
		/// as text, so reordering FileUploadStateEnum changes the meaning of rows already saved.
		/// </summary>
		public FileUploadStateEnum State { get; set; }
		public DateTime CreationDate { get; set; }
		public DateTime StateDate { get; set; }
		public FileUploadTypeEnum FileUploadType { get; set; }
		public string AuxInfo { get; set; }
		public string OperationId { get; set; }

        public FileUpload ConvertBusinessToDB(Business.Entities.Sync.FileUpload entity)
        {            
            if (entity == null) return null;

            FileUpload DBEntity = new FileUpload
            {
                AuxInfo = entity.AuxInfo,
                CreationDate = entity.CreationDate,
                FileName = entity.FileName,
                FileUploadType = entity.FileUploadType,
                Id = entity.Id.ToString(),
                OperationId = entity.OperationId.ToString(),
                State = entity.State,                
            };

            // StateDate is set in its own statement after the initializer, so it is assigned after
            // State.
            DBEntity.StateDate = entity.StateDate;

            return DBEntity;
        }

        /// <summary>
        /// Both Id and OperationId must hold valid Guid text; if either is null or malformed, new
        /// Guid throws and the whole conversion fails.
        /// </summary>
        public Business.Entities.Sync.FileUpload ConvertDBToBusiness(FileUpload entity)
        {            
            if (entity == null) return null;

            Business.Entities.Sync.FileUpload businessEntity = new Business.Entities.Sync.FileUpload
            {
                AuxInfo = entity.AuxInfo,
                CreationDate = entity.CreationDate,
                FileName = entity.FileName,
                FileUploadType = entity.FileUploadType,
                Id = new Guid(entity.Id),
                OperationId = new Guid(entity.OperationId),
                State = entity.State,                
            };

            businessEntity.StateDate = entity.StateDate;

            return businessEntity;
        }
    }
}
