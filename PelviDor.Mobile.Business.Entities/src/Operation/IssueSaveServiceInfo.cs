using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// One service affected by an issue, with the ids of its volumes.
    /// </summary>
    public class IssueSaveServiceInfo
    {
        public string ServiceNumber { get; set; }
        public ServicePickTypeEnum PickType { get; set; }
        public List<int> Volumes { get; set; }
    }
}
