/*
 * Vehicle load or unload payload implementing IAssignVolumesModel, with the plate, a manually
 * typed plate, pick type, notes, franchise and route code.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationLoadOrUnloadVehicleModel : ServiceMobileOperationModel, IAssignVolumesModel
    {
        public string LicensePlate { get; set; }

        public string LicensePlateManualInput { get; set; }

        public int PickType { get; set; }

        public string Notes { get; set; }

        public string Franchise { get; set; }

        public string RouteCode { get; set; }

        /// <summary>
        /// JsonIgnore makes Newtonsoft skip Volumes.
        /// </summary>
        [JsonIgnore]
        public byte[] Volumes { get; set; }
    }
}
