using PelviDor.Plugins.GpsStatus.Core;
using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    /// <summary>
    /// An immutable planned stop. Only Id can be changed after construction.
    /// </summary>
    public class PlannedRouteStop
    {
        /// <summary>
        /// Id of the stop
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Time of arrival
        /// </summary>
        public DateTimeOffset ArrivalTime { get; }

        /// <summary>
        /// List of services
        /// </summary>
        public IEnumerable<string> ServicesNumbers { get; }

        /// <summary>
        /// Number of services for this stop
        /// </summary>
        public int ServicesCount
        {
            get
            {
                if (ServicesNumbers != null)
                {
                    // Enumerates the whole sequence on every read.
                    return System.Linq.Enumerable.Count(ServicesNumbers);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets the expected arrival coordinates
        /// </summary>
        public GpsInformation Location { get; }

        public PlannedRouteStop(string id, DateTimeOffset arrivalTime, IEnumerable<string> servicesNumbers,
                                GpsInformation location)
        {
            this.Id = id;
            this.ArrivalTime = arrivalTime;
            // Null services or a null location are rejected, so ServicesCount never has to handle
            // null for objects built here.
            this.ServicesNumbers = servicesNumbers ?? throw new ArgumentNullException(nameof(servicesNumbers));
            this.Location = location ?? throw new ArgumentNullException(nameof(location));
        }
    }
}
