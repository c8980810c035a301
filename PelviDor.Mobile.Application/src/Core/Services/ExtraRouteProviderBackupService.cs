/*
 * Holds the values entered for an extra route provider as plain settable properties, with no
 * change notification, and lets most of them be wiped in one call to Clear.
 */
using System;
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using PelviDor.Mobile.Business.Entities.Operation.Routes;

namespace PelviDor.Mobile.Application.Core.Services
{
    public class ExtraRouteProviderBackupService : IExtraRouteProviderBackupService
    {
        #region Public properties

        public VehicleType SelectedVehicleType { get; set; }

        public ServiceType SelectedServiceType { get; set; }

        public string DriverInfo { get; set; }
        
        public string PhoneNumber { get; set; }

        public string LicensePlate { get; set; }
        
        public string ProviderCode { get; set; }
        
        public string DNI { get; set; }

        public bool ProviderSelected { get; set; }
        
        public bool DniSelected { get; set; }

        public string VehicleBrand { get; set; }

        public bool VehicleEntryTimeEnabled { get; set; }
        
        public bool BackupEnabled { get; set; }
        
        public MerchandiseType SelectedMerchandiseType { get; set; }

        /// <summary>
        /// DateTime is a struct, so CloseDate is never null; until it is set, it holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CloseDate { get; set; }

        public string Reason { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Turns BackupEnabled off, sets the vehicle type to null, sets the text fields to empty
        /// strings rather than null, and sets both selection flags and VehicleEntryTimeEnabled to
        /// false. SelectedServiceType, SelectedMerchandiseType, CloseDate and Reason keep their
        /// current values.
        /// </summary>
        public void Clear()
        {
            BackupEnabled = false;

            SelectedVehicleType = null;
            SelectedVehicleType = null;
            DriverInfo = string.Empty;
            PhoneNumber = string.Empty;
            LicensePlate = string.Empty;
            ProviderCode = string.Empty;
            DNI = string.Empty;
            DniSelected = false;
            ProviderSelected = false;
            VehicleBrand = string.Empty;
            VehicleEntryTimeEnabled = false;
        }

        #endregion
    }
}
