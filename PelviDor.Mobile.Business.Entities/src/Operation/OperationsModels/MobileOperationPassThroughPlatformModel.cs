/*
 * Pass-through-platform payload implementing IAssignVolumesModel, with pick type, notes, G3code
 * and Volumes. Volumes lacks JsonIgnore, so by default it is written as base64.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationPassThroughPlatformModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public int PickType { get; set; }

        public string Notes { get; set; }

        public string G3code { get; set; }

        public byte[] Volumes { get; set; }
    }
}
