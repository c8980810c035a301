/*
 * Bundles the inputs for planning a route into one object: vehicle type, start time and place, GPS
 * reading, whether services from earlier days are included, and optional service numbers and
 * service types. Every property keeps a public setter after construction.
 */
namespace PelviDor.Mobile.Business.Logic.Operation.Routing
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using PelviDor.Mobile.Business.Entities.Operation;
    using PelviDor.Mobile.Business.Entities.Operation.Routes;
    using PelviDor.Plugins.GpsStatus.Core;
    
    public class PlanRouteRequest
    {
        #region Constructors

        public PlanRouteRequest(
            bool includeServicesFromPreviousDays,
            PlannedRouteVehicleTypeEnum vehicleType,
            DateTimeOffset startTime,
            GpsInformation gpsInfo,
            string startingPlace,
            IList<string> serviceNumbers = null,
            ServiceTypeEnum? serviceTypes = null)
        {
            // A null list of service numbers becomes an empty one, so ServiceNumbers is never null
            // straight after construction.
            if (serviceNumbers == null)
            {
                serviceNumbers = new List<string>();
            }

            this.GpsInfo = gpsInfo;
            // The read-only wrapper is a view over the given list, not a copy, so later changes to
            // the caller's list show through it.
            this.ServiceNumbers = new ReadOnlyCollection<string>(serviceNumbers);
            this.IncludeServicesFromPreviousDays = includeServicesFromPreviousDays;
            this.ServiceTypes = serviceTypes;
            this.VehicleType = vehicleType;
            this.StartTime = startTime;
            this.StartingPlace = startingPlace;
        }

        #endregion

        #region Properties

        public bool IncludeServicesFromPreviousDays { get; set; }

        public ReadOnlyCollection<string> ServiceNumbers { get; set; }

        public ServiceTypeEnum? ServiceTypes { get; set; }

        public PlannedRouteVehicleTypeEnum VehicleType { get; set; }

        public DateTimeOffset StartTime { get; set; }

        public GpsInformation GpsInfo { get; set; }

        /// <summary>
        /// AddNewPickings and AddNewDeliveries are not set by the constructor, so they start as
        /// false.
        /// </summary>
        public bool AddNewPickings { get; set; }

        public bool AddNewDeliveries { get; set; }

        public string StartingPlace { get; set; }

        #endregion
    }
}
