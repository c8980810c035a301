/*
 * Arrival-from-platform payload implementing IAssignVolumesModel, with volume counts, franchise,
 * G3code and notes. Volumes has no JsonIgnore, so by default Newtonsoft writes the byte array as a
 * base64 string.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationArrivalFromPlatformModel : ServiceMobileOperationModel, Operation.TaskOperation.OperationClasses.IAssignVolumesModel
    {
        public int PickType { get; set; }

        public int PartialVolumes { get; set; }

        public int TotalVolumes { get; set; }

        public string ServiceFranchise { get; set; }

        public string G3code { get; set; }

        public string Notes { get; set; }

        public byte[] Volumes { get; set; }
    }
}
