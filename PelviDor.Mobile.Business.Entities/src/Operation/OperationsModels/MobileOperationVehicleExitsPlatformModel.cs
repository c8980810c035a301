/*
 * Holds the data recorded when a vehicle leaves a platform, plus a resolver that trims that
 * record's JSON by the state of one held model. Newtonsoft calls CreateProperties while building
 * the contract for each object type it serializes. The resolver then removes ProviderCode when the
 * held model has no provider code, and VehicleSecurityRibbon when it has one. The choice reads the
 * model given to the constructor, not the object being written, so the two should be the same
 * instance.
 */
using System.Linq;
using Newtonsoft.Json.Serialization;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationVehicleExitsPlatformModel : MobileOperationBaseModel
    {
        public string VehicleRouteCode { get; set; }

        public string VehicleScheduleId { get; set; }

        public string VehicleRecordUid { get; set; }

        public string ScheduleDate { get; set; }

        public string VehicleSecurityRibbon { get; set; }

        public string VehicleLicensePlate { get; set; }

        public bool VehicleLicensePlateIncorrect { get; set; }

        public decimal VehicleCapacity { get; set; }

        public string VehicleObservations { get; set; }

        public string ProviderCode { get; set; }

    }

    /// <summary>
    /// Same rule as the entry resolver, for exits; one instance per model.
    /// </summary>
    public class RouteDetailsExitsModelContractResolver : DefaultContractResolver
    {
        public MobileOperationVehicleExitsPlatformModel VehicleExitsPlatformModel { get; }

        public RouteDetailsExitsModelContractResolver(MobileOperationVehicleExitsPlatformModel vehicleExitsPlatformModel)
        {
            this.VehicleExitsPlatformModel = vehicleExitsPlatformModel;
        }

        /// <summary>
        /// Runs for every type the serializer meets with this resolver, so any type with a member
        /// named ProviderCode or VehicleSecurityRibbon is trimmed by the same rule.
        /// </summary>
        protected override System.Collections.Generic.IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(System.Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            var properties = base.CreateProperties(type, memberSerialization);

            ProcessVehicleExistsPlatformModel(properties);

            return properties;
        }

        void ProcessVehicleExistsPlatformModel(System.Collections.Generic.IList<JsonProperty> properties)
        {
            // An empty or null provider code removes the ProviderCode key.
            if (string.IsNullOrEmpty(VehicleExitsPlatformModel.ProviderCode))
            {
                var property = properties.FirstOrDefault(jp => jp.UnderlyingName == "ProviderCode");
                if (property != null)
                    properties.Remove(property);
            }
            else
            {
                // Reached for any code that is neither null nor empty, whitespace included: a
                // ProviderCode of " " keeps ProviderCode and drops VehicleSecurityRibbon.
                var property = properties.FirstOrDefault(jp => jp.UnderlyingName == "VehicleSecurityRibbon");
                if (property != null)
                    properties.Remove(property);
            }
        }

        void RemoveProperty(string propertyName, System.Collections.Generic.IList<JsonProperty> properties)
        {
            var property = properties.FirstOrDefault(jp => jp.UnderlyingName == propertyName);
            if (property != null)
                properties.Remove(property);
        }
    }
}
