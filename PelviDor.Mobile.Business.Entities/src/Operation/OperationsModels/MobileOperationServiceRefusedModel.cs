/*
 * Payload for a refused service: service type, numeric state and pick type, franchise, notes and
 * an operation screen name, plus the inherited service number.
 */
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationServiceRefusedModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public string ServiceType { get; set; }

        public int State { get; set; }

        public int PickType { get; set; }

        public string ServiceFranchise { get; set; }

        public string Notes { get; set; }

        public string OperationScreen { get; set; }

        /// <summary>
        /// [JsonIgnore] keeps the volume bytes out of the serialized payload.
        /// </summary>
        [JsonIgnore]
        public byte[] Volumes { get; set; }
    }
}
