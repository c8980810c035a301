/*
 * Arrival-to-platform payload implementing IAssignVolumesModel, with partial and total volume
 * counts, G3code, Franchise and notes. Volumes has no JsonIgnore, so by default Newtonsoft writes
 * the bytes as base64.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationArrivalToPlatformModel : ServiceMobileOperationModel, global::PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses.IAssignVolumesModel
    {
        public int PickType { get; set; }

        public int PartialVolumes { get; set; }

        public int TotalVolumes { get; set; }

        public string G3code { get; set; }

        public string Franchise { get; set; }

        public string Notes { get; set; }

        public byte[] Volumes { get; set; }
    }
}
