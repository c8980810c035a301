using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// An issue being registered: the issue itself, its code and the services and volumes it
    /// affects.
    /// </summary>
    public class IssueSave
    {
        public ServiceIssue Issue { get; set; }
        public string Code { get; set; }
        public List<IssueSaveServiceInfo> Services { get; set; }
        public string PointCodeOperation { get; set; }
        public string PointTypeOperation { get; set; }
        public bool HasProof { get; set; }
    }
}
