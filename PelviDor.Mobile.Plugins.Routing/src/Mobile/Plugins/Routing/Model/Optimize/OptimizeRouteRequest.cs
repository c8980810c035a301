using System.Collections.Generic;

namespace PelviDor.Mobile.Plugins.Routing.Model.Optimize
{
    /// <summary>
    /// A route optimization problem: the vehicles with their start and type, the services to visit
    /// and the relations that fix part of their order. Times are Unix seconds, durations seconds.
    /// </summary>
    public class OptimizeRouteRequest
    {
        public Configuration Configuration { get; set; }

        public List<Objective> Objectives { get; set; }

        public List<Vehicle> Vehicles { get; set; }

        public List<VehicleType> VehicleTypes { get; set; }

        public List<Service> Services { get; set; }

        public List<Relation> Relations { get; set; }
    }

    public class Configuration
    {
        public Routing Routing { get; set; }
    }

    public class Routing
    {
        /// <summary>
        /// When true the solution's route carries its geometry (Points).
        /// </summary>
        public bool? CalcPoints { get; set; }
    }

    public class Objective
    {
        public enum TypeEnum
        {
            MinimizeCost
        }

        public enum ValueEnum
        {
            TotalDuration
        }

        public TypeEnum Type { get; set; }

        public ValueEnum Value { get; set; }
    }

    public class Address
    {
        public string LocationId { get; set; }

        public string Name { get; set; }

        public double? Lat { get; set; }

        public double? Lon { get; set; }
    }

    public class Vehicle
    {
        public string VehicleId { get; set; }

        /// <summary>
        /// The <see cref="VehicleType.TypeId"/> whose profile and speed factor the vehicle uses.
        /// </summary>
        public string TypeId { get; set; }

        public Address StartAddress { get; set; }

        public long? EarliestStart { get; set; }

        public bool? ReturnToDepot { get; set; }
    }

    public class VehicleType
    {
        public enum ProfileEnum
        {
            Car,
            Scooter,
            Bike,
            Van,
            Walking
        }

        public string TypeId { get; set; }

        public ProfileEnum Profile { get; set; }

        /// <summary>
        /// Multiplies the profile's speed: 0.8 means 20% slower.
        /// </summary>
        public double? SpeedFactor { get; set; }
    }

    public class Service
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public Address Address { get; set; }

        public List<TimeWindow> TimeWindows { get; set; }

        /// <summary>
        /// Time spent at the stop.
        /// </summary>
        public long? Duration { get; set; }

        /// <summary>
        /// Time spent once on arriving at the stop's place (parking, finding the door).
        /// </summary>
        public long? PreparationTime { get; set; }
    }

    public class TimeWindow
    {
        public long? Earliest { get; set; }

        public long? Latest { get; set; }
    }

    public class Relation
    {
        /// <summary>
        /// "in_direct_sequence": the services of <see cref="Ids"/> are visited in that order, one
        /// right after the other.
        /// </summary>
        public string Type { get; set; }

        public string VehicleId { get; set; }

        public List<string> Ids { get; set; }
    }
}
