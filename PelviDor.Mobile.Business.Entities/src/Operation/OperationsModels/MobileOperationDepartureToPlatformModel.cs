/*
 * Minimal IAssignVolumesModel payload: a G3code plus Volumes. Volumes has no JsonIgnore, so by
 * default Newtonsoft writes it as base64.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationDepartureToPlatformModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public string G3code { get; set; }

        public byte[] Volumes { get; set; }
    }
}
