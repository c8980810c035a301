/*
 * Describes one file upload: file name, type, format, GPS, device, user and franchise data,
 * session, content stream and flags, plus the user name and password properties alongside
 * IAuthenticatable.
 */
using PelviDor.Mobile.Business.Entities.Sync;
using System;
using System.IO;

namespace PelviDor.Mobile.Resources.Remote
{
    public class FileUploadInfo : IAuthenticatable
    {
        public string FileName { get; set; }
        public string Type { get; set; }
        public string Format { get; set; }
        public string GpsInfo { get; set; }
        public string DeviceID { get; set; }
        public string UserID { get; set; }
        public string FranchiseID { get; set; }
        public Guid SessionID { get; set; }
        /// <summary>
        /// The content to send; this class neither opens nor disposes it, so its owner must do so.
        /// </summary>
        public Stream Stream { get; set; }
        public bool Compressed { get; set; }
        public bool IsOperationFile { get; set; }

        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
