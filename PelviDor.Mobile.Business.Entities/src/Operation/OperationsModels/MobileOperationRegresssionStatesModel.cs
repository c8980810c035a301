/*
 * Payload implementing IAssignVolumesModel, with G3code, parent service, observations, pick type
 * and an operation description. Volumes has no JsonIgnore, so by default Newtonsoft writes it as
 * base64.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationRegresssionStatesModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public string G3code { get; set; }

        public string ParentServiceNumber { get; set; }

        public string Observations { get; set; }

        public int PickType { get; set; }

        public string AssigmentOperationDescription { get; set; }

        public byte[] Volumes { get; set; }
    }
}
