/*
 * Self-assigned picking payload implementing IAssignVolumesModel, matching
 * MobileOperationNonDocumentedPickingModel member for member.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationPickingSelfAssignedModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public string ServiceType { get; set; }

        public int PickType { get; set; }

        public string ServiceFranchise { get; set; }

        public string G3code { get; set; }

        public string AssignmentObservations { get; set; }

        /// <summary>
        /// With no JsonIgnore, Newtonsoft by default writes this byte array as a base64 string.
        /// </summary>
        public byte[] Volumes { get; set; }
    }
}
