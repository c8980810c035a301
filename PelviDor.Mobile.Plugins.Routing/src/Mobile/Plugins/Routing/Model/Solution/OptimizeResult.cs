using System.Collections.Generic;
using System.Collections.ObjectModel;
using GeoJSON.Net.Geometry;
using PelviDor.Mobile.Plugins.Routing.Model.Optimize;

namespace PelviDor.Mobile.Plugins.Routing.Model.Solution
{
    /// <summary>
    /// The answer to an <see cref="OptimizeRouteRequest"/>.
    /// </summary>
    public class OptimizeResult
    {
        public OptimizeStatusEnum Status { get; set; }

        public RouteSolution Solution { get; set; }
    }

    public enum OptimizeStatusEnum
    {
        Ok,
        Processing,
        Cancelled,
        Error
    }

    public class RouteSolution
    {
        /// <summary>
        /// Seconds from the vehicle's start to the end of its last activity.
        /// </summary>
        public long? CompletionTime { get; set; }

        /// <summary>
        /// Metres driven.
        /// </summary>
        public long? Distance { get; set; }

        public List<Route> Routes { get; set; } = new List<Route>();

        public Unassigned Unassigned { get; set; } = new Unassigned();
    }

    public class Route
    {
        public string VehicleId { get; set; }

        /// <summary>
        /// The start, then the services in visiting order, then the end when the vehicle returns.
        /// </summary>
        public List<Activity> Activities { get; set; } = new List<Activity>();

        /// <summary>
        /// The route's geometry, when the request asked for it.
        /// </summary>
        public ReadOnlyCollection<IGeometryObject> Points { get; set; } = new ReadOnlyCollection<IGeometryObject>(new List<IGeometryObject>());
    }

    public class Activity
    {
        public enum TypeEnum
        {
            Start,
            Client,
            End
        }

        public TypeEnum Type { get; set; }

        /// <summary>
        /// The service's id for a client stop.
        /// </summary>
        public string Id { get; set; }

        public string LocationId { get; set; }

        public Address Address { get; set; }

        public long? ArrTime { get; set; }

        public long? EndTime { get; set; }

        /// <summary>
        /// Free text the caller attaches to the stop.
        /// </summary>
        public string ExtraInfo { get; set; }
    }

    public class Unassigned
    {
        public List<string> Services { get; set; } = new List<string>();

        public List<UnassignedDetail> Details { get; set; } = new List<UnassignedDetail>();
    }

    public class UnassignedDetail
    {
        public string Id { get; set; }

        public string Reason { get; set; }
    }
}
