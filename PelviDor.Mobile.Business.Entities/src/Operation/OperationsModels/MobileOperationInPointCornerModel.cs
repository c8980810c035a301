/*
 * Payload implementing both IAssignVolumesModel and IPointModel. It has pick type, franchise,
 * G3code, assignment observations and service type, plus the point type, code and name fields also
 * found on MobileOperationFinalizeServiceModel.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationInPointCornerModel : ServiceMobileOperationModel, IAssignVolumesModel, IPointModel
    {
        public int PickType { get; set; }

        public string ServiceFranchise { get; set; }

        public string G3code { get; set; }

        public string AssignmentObservations { get; set; }

        public string ServiceType { get; set; }

        /// <summary>
        /// There is no JsonIgnore here, so by default the Volumes bytes are written as base64.
        /// </summary>
        public byte[] Volumes { get; set; }

        public string PointTypeOperation { get; set; }

        public string PointCodeOperation { get; set; }

        public string PointNameOperation { get; set; }
    }
}
