using PelviDor.Mobile.Business.Entities.Operation.Routes;
using System;
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using System;
using PelviDor.Mobile.Business.Entities.Operation.Routes;

namespace PelviDor.Mobile.Application.Core.Services
{
    /// <summary>
    /// <see cref="IExtraRouteProviderBackupService"/> An interface to retrieve data
    /// </summary>
    public interface IExtraRouteProviderBackupService
    {
        /// <summary>
        /// Get or set if backup is enabled
        /// </summary>
        bool BackupEnabled { get; set; }

        /// <summary>
        /// Gets or sets the selected VehicleType
        /// </summary>
        VehicleType SelectedVehicleType { get; set; }

        /// <summary>
        /// Gets or sets the selected ServiceType
        /// </summary>
        ServiceType SelectedServiceType { get; set; }

        /// <summary>
        /// Gets or sets the driver info
        /// </summary>
        string DriverInfo { get; set; }

        /// <summary>
        /// Gets or sets the phone number
        /// </summary>
        string PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the license plate
        /// </summary>
        string LicensePlate { get; set; }

        /// <summary>
        /// Gets or sets the provider code
        /// </summary>
        string ProviderCode { get; set; }

        /// <summary>
        /// Gets or sets the DNI
        /// </summary>
        string DNI { get; set; }

        /// <summary>
        /// Gets or sets if the provider is selected
        /// </summary>
        bool ProviderSelected { get; set; }

        /// <summary>
        /// Gets or sets if the DNIProvider is selected
        /// </summary>
        bool DniSelected { get; set; }

        /// <summary>
        /// Gets or sets the vehicle brand
        /// </summary>
        string VehicleBrand { get; set; }

        /// <summary>
        /// Gets or sets vehicle entry time enabled
        /// </summary>
        bool VehicleEntryTimeEnabled { get; set; }

        /// <summary>
        /// Gets or sets merchandise type
        /// </summary>
        MerchandiseType SelectedMerchandiseType { get; set; }

        /// <summary>
        /// Gets or sets close date
        /// </summary>
        DateTime CloseDate { get; set; }

        /// <summary>
        /// Gets or sets the close reason
        /// </summary>
        string Reason { get; set; }

        /// <summary>
        /// Clears all the params
        /// </summary>
        void Clear();
    }
}
