/*
 * A record of one issue reported on a service: when and by whom, an issue code, the parent service
 * number, GPS positions before and after, photos, notes and signature bytes. The constructor
 * creates an empty photo list, so NumberOfPictures is 0 until photos are added.
 */
using System;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Plugins.GpsStatus.Core;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    public class ServiceIssue
    {
        public DateTime Date { get; set; }
        public string MessengerID { get; set; }
        public string IssueCode { get; set; }
        public string ParentServiceNumber { get; set; }
        public GpsInformation PreviousLocation { get; set; }
        public GpsInformation FollowingLocation { get; set; }
        public PhotosList PhotoList { get; set; }
        /// <summary>
        /// The count of PhotoList, or 0 when the list has been set to null.
        /// </summary>
        public int NumberOfPictures
        {
            get
            {
                if (PhotoList != null)
                {
                    return PhotoList.Count;
                }
                return 0;
            }
        }
        public string IssueNotes { get; set; }
        public byte[] Signature { get; set; }

        public ServiceIssue()
        {
            PhotoList = new PhotosList();
        }
    }
}
