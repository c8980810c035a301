/*
 * Self-assigned delivery payload implementing IAssignVolumesModel, with service type, int State,
 * pick type, franchise, G3code and notes.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationDeliverySelfAssignedModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public string ServiceType { get; set; }

        public int State { get; set; }

        public int PickType { get; set; }

        public string ServiceFranchise { get; set; }

        public string G3code { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// JsonIgnore keeps the Volumes bytes out of Newtonsoft output while leaving them available
        /// as a normal property.
        /// </summary>
        [JsonIgnore]
        public byte[] Volumes { get; set; }
    }
}
