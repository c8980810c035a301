using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// A file waiting to be uploaded (photo, signature, log...), tied to the operation that made it.
    /// </summary>
    public class FileUpload
    {
        public Guid Id { get; set; }
        public string FileName { get; set; }
        public FileUploadStateEnum State { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime StateDate { get; set; }
        public FileUploadTypeEnum FileUploadType { get; set; }
        public string AuxInfo { get; set; }
        public Guid OperationId { get; set; }
    }
}
