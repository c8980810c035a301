/*
 * Reopen-delivery payload implementing IAssignVolumesModel, with pick type, notes and franchise.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationReopenDeliveryModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public int PickType { get; set; }

        public string Notes { get; set; }

        public string ServiceFranchise { get; set; }

        /// <summary>
        /// Volumes is marked JsonIgnore, so Newtonsoft leaves these bytes out.
        /// </summary>
        [JsonIgnore]
        public byte[] Volumes { get; set; }
    }
}
