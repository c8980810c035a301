/*
 * Platform picking-distribution payload with service type, an int State, pick type, franchise,
 * G3code and notes. It has no Volumes field and does not implement IAssignVolumesModel.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationPlatformPickingDistributionModel : ServiceMobileOperationModel
    {
        public string ServiceType { get; set; }

        public int State { get; set; }

        public int PickType { get; set; }

        public string ServiceFranchise { get; set; }

        public string G3code { get; set; }

        public string Notes { get; set; }
    }
}
