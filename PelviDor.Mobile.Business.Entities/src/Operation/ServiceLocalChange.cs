/*
 * A pending local change to one service: new franchise, messenger and state, issue type and notes,
 * delivered volumes as a count and as text, completion tries and the time of the change. The
 * constructor sets every string to empty, both counters to -1, the state to Unknow and stamps
 * LastChangeTime, so a new instance is fully filled before callers set the fields they change.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Libraries.Utilities;
using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    public class ServiceLocalChange
    {
        public string ServiceNumber { get; set; }
        public string NewFranchise { get; set; }
        public string NewMessenger { get; set; }
        public ServiceStateTypeEnum NewState { get; set; }
        public string IssueTypeId { get; set; }
        public string IssueTypeDescription { get; set; }
        public string IssueNotes { get; set; }
        public int DeliveredVolumes { get; set; }
		public DateTime LastChangeTime { get; set; }
        public string Volumes { get; set; }
        public int CompletionTries { get; set; }

        /// <summary>
        /// CompletionTries and DeliveredVolumes start at -1, below any real count, so a zero means
        /// a count that was actually set.
        /// </summary>
        public ServiceLocalChange() {
            CompletionTries = -1;
            DeliveredVolumes = -1;
            IssueTypeId = "";
            IssueTypeDescription = "";
            IssueNotes = "";
            NewFranchise = "";
            NewMessenger = "";
            NewState = ServiceStateTypeEnum.Unknow;
            // Taken once at construction from DateTimeExtensions.GetCurrentDateTime applied to the
            // local clock; it does not refresh when other fields change.
            LastChangeTime = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);
            Volumes = "";
        }
    }
}
