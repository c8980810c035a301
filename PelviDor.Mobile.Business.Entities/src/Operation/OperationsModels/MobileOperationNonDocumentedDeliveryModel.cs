/*
 * Non-documented delivery payload implementing IAssignVolumesModel, with service type, pick type,
 * franchise, G3code and notes.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationNonDocumentedDeliveryModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public string ServiceType { get; set; }

        public int PickType { get; set; }

        public string ServiceFranchise { get; set; }

        public string G3code { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// JsonIgnore keeps the Volumes byte array out of Newtonsoft output.
        /// </summary>
        [JsonIgnore]
        public byte[] Volumes { get; set; }
    }
}
