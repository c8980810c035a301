using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// A message for the user, shaped like a reference record plus the volumes it refers to.
    /// </summary>
    public class UserMessage : ReferenceRecord
    {
        public string Volumes { get; set; }
    }
}
