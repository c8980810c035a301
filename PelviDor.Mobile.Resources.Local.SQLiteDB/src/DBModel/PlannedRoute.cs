/*
 * Saves a planned route in the PlannedRoutes table as a set of pre-serialized strings (stops,
 * points, API request, route request, excluded services and their reasons), plus the user and
 * creation date. It converts the route to and from the business PlannedRoute. The strings are
 * copied as is; this class neither serializes nor parses them. Only Id changes form, from Guid to
 * text and back.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("PlannedRoutes")]
    public class PlannedRoute : IConvertible<Business.Entities.Operation.Routes.PlannedRoute, PlannedRoute>
    {
        /// <summary>
        /// Id is the route's Guid written as text, so each route Id maps to one row.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }
        public string User { get; set; }
        public string SerializedStops { get; set; }
        public string SerializedPoints { get; set; }
        public string SerializedApiRequest { get; set; }
        public string SerializedPlannedRouteRequest { get; set; }
        public string SerializedExcludedServices { get; set; }
        public string SerializedExcludedServicesReasons { get; set; }
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// The argument must not be null: reading entity.Id on null throws NullReferenceException,
        /// and this method never returns null.
        /// </summary>
        public PlannedRoute ConvertBusinessToDB(Business.Entities.Operation.Routes.PlannedRoute entity)
        {
            return new PlannedRoute
            {
                Id = entity.Id.ToString(),
                SerializedPoints = entity.SerializedPoints,
                SerializedStops = entity.SerializedStops,
                SerializedApiRequest = entity.SerializedApiRequest,
                SerializedPlannedRouteRequest = entity.SerializedPlannedRouteRequest,
                SerializedExcludedServices = entity.SerializedExcludedServices,
                SerializedExcludedServicesReasons = entity.SerializedExcludedServicesReasons,
                User = entity.User,
                CreationDate = entity.CreationDate
            };
        }

        /// <summary>
        /// Also requires a non-null row, and new Guid throws if Id is null or not valid Guid text.
        /// </summary>
        public Business.Entities.Operation.Routes.PlannedRoute ConvertDBToBusiness(PlannedRoute entity)
        {
            return new Business.Entities.Operation.Routes.PlannedRoute
            {
                Id = new Guid(entity.Id),
                SerializedPoints = entity.SerializedPoints,
                SerializedStops = entity.SerializedStops,
                SerializedApiRequest = entity.SerializedApiRequest,
                SerializedPlannedRouteRequest = entity.SerializedPlannedRouteRequest,
                SerializedExcludedServices = entity.SerializedExcludedServices,
                SerializedExcludedServicesReasons = entity.SerializedExcludedServicesReasons,
                User = entity.User,
                CreationDate = entity.CreationDate
            };
        }
    }
}
