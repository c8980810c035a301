/*
 * Holds the payload for a vehicle entering a platform, plus a Json.NET contract resolver that
 * trims which of its fields get serialized. The resolver keeps the model passed to its
 * constructor; whenever Json.NET asks it for a type's properties, it builds the default list and
 * then removes entries based on that model's ProviderCode. An empty provider code drops
 * ProviderCode from the output, while a set one drops the three security ribbon fields instead.
 */
using System.Linq;
using Newtonsoft.Json.Serialization;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationVehicleEntersPlatformModel : MobileOperationBaseModel
    {

        public string VehicleRouteCode { get; set; }

        public string VehicleScheduleId { get; set; }

        public string VehicleRecordUid { get; set; }

        public string ScheduleDate { get; set; }

        public string VehicleSecurityRibbon { get; set; }

        public bool VehicleSecurityRibbonDoesNotMatch { get; set; }

        public bool VehicleSecurityRibbonCompromised { get; set; }

        public string VehicleLicensePlate { get; set; }

        public bool VehicleLicensePlateIncorrect { get; set; }

        public bool VehicleBadCondition { get; set; }

        public bool VehicleCoporateImageIncorrect { get; set; }

        public bool VehicleNewPlatform { get; set; }

        public string VehicleObservations { get; set; }

        public string ProviderCode { get; set; }
    }

    /// <summary>
    /// The removal choice comes from the stored model, not from the object being serialized, so the
    /// same fields are dropped for every object this resolver handles.
    /// </summary>
    public class RouteDetailsEntryModelContractResolver : DefaultContractResolver
    {
        public MobileOperationVehicleEntersPlatformModel VehicleEntersPlatformModel { get; }

        public RouteDetailsEntryModelContractResolver(MobileOperationVehicleEntersPlatformModel vehicleEntersPlatformModel)
        {
            this.VehicleEntersPlatformModel = vehicleEntersPlatformModel;
        }

        /// <summary>
        /// Removes entries from the list Json.NET built and returns that same list.
        /// </summary>
        protected override System.Collections.Generic.IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(System.Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            var properties = base.CreateProperties(type, memberSerialization);

            ProcessVehicleEntersPlatformModel(properties);

            return properties;
        }

        void ProcessVehicleEntersPlatformModel(System.Collections.Generic.IList<JsonProperty> properties)
        {
            // The stored model must not be null, since its ProviderCode is read here. Null or ""
            // removes ProviderCode and keeps the ribbon fields; a non-empty code keeps
            // ProviderCode and removes VehicleSecurityRibbon, VehicleSecurityRibbonDoesNotMatch
            // and VehicleSecurityRibbonCompromised.
            if (string.IsNullOrEmpty(VehicleEntersPlatformModel.ProviderCode))
            {
                // Matching is on the member name, as the JSON names are camelCase.
                var property = properties.FirstOrDefault(jp => jp.UnderlyingName == "ProviderCode");
                if (property != null)
                    properties.Remove(property);
            }
            else
            {
                // Each lookup that finds nothing, as for types lacking these members, leaves the
                // list unchanged.
                var property = properties.FirstOrDefault(jp => jp.UnderlyingName == "VehicleSecurityRibbonDoesNotMatch");
                if (property != null)
                    properties.Remove(property);
                property = properties.FirstOrDefault(jp => jp.UnderlyingName == "VehicleSecurityRibbon");
                if (property != null)
                    properties.Remove(property);
                property = properties.FirstOrDefault(jp => jp.UnderlyingName == "VehicleSecurityRibbonCompromised");
                if (property != null)
                    properties.Remove(property);
            }
        }

        /// <summary>
        /// Removes just the first entry with that member name; no match does nothing.
        /// </summary>
        void RemoveProperty(string propertyName, System.Collections.Generic.IList<JsonProperty> properties)
        {
            var property = properties.FirstOrDefault(jp => jp.UnderlyingName == propertyName);
            if (property != null)
                properties.Remove(property);
        }
    }
}
