/*
 * Payload implementing IAssignVolumesModel, with pick type, service type, assignment observations,
 * franchise and notes. Volumes lacks JsonIgnore, so by default its bytes are written as base64.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationNonDocumentedDeletedModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public int PickType { get; set; }

        public string ServiceType { get; set; }

        public string AssignmentObservations { get; set; }

        public byte[] Volumes { get; set; }

        public string ServiceFranchise { get; set; }

        public string Notes { get; set; }
    }
}
