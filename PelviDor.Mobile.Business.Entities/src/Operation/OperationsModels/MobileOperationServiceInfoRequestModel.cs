/*
 * Payload for a service info request carrying pick type, service number, barcode and G3code.
 */
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationServiceInfoRequestModel : MobileOperationBaseModel, IAssignVolumesModel
    {
        public int PickType { get; set; }

        public string ServiceNumber { get; set; }

        public string Barcode { get; set; }

        public string G3code { get; set; }

        /// <summary>
        /// [JsonIgnore] keeps this byte array out of the serialized JSON.
        /// </summary>
        [JsonIgnore]
        public byte[] Volumes { get; set; }
    }
}
