/*
 * Payload implementing IAssignVolumesModel, with an int Result, notes, G3code and pick type.
 * Volumes has no JsonIgnore, so by default it is written as base64.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationPreClassifyServiceInPlatformModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public int Result { get; set; }

        public string Notes { get; set; }

        public string G3code { get; set; }

        public byte[] Volumes { get; set; }

        public int PickType { get; set; }
    }
}
