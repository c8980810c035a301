/*
 * Abstract franchise layer over the route details base view model. It holds the user name and a
 * provider-or-franchise code, together with that code's error and empty-state texts, as bindable
 * properties. The confirm option follows a length check on the code. The base register and
 * variable-update steps are forwarded to two abstract Franchise* methods that each concrete
 * subclass supplies.
 */
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.RouteDetails;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using JalvaNex.Libraries.Core.Attributes;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.ViewModels.Routes.Details
{
    public abstract class RouteFranchiseDetailsViewModel : RouteDetailsBaseViewModel
    {
        #region Private vars

        private string _userName;
        /// <summary>
        /// Starts as an empty string rather than null, so a binding reads text before anything is
        /// assigned.
        /// </summary>
        private string _providerOrFranchiseCodeEmptyInfo = String.Empty;

        #endregion

        #region Properties
        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }

        private bool _providerOrFranchiseCodeEnabled;
        public bool ProviderOrFranchiseCodeEnabled
        {
            get { return _providerOrFranchiseCodeEnabled; }
            set
            {
                if (_providerOrFranchiseCodeEnabled != value)
                {
                    _providerOrFranchiseCodeEnabled = value;
                    RaisePropertyChanged("ProviderOrFranchiseCodeEnabled");
                }
            }
        }

        private bool _hasProviderOrFranchiseCodeEmptyError;
        public bool HasProviderOrFranchiseCodeEmptyError
        {
            get { return _hasProviderOrFranchiseCodeEmptyError; }
            set
            {
                if (_hasProviderOrFranchiseCodeEmptyError != value)
                {
                    _hasProviderOrFranchiseCodeEmptyError = value;
                    RaisePropertyChanged("HasProviderOrFranchiseCodeEmptyError");
                }
            }
        }

        private string _providerOrFranchiseCode;
        public string ProviderOrFranchiseCode
        {
            get { return _providerOrFranchiseCode; }
            set
            {
                if (_providerOrFranchiseCode != value)
                {
                    _providerOrFranchiseCode = value;
                    RaisePropertyChanged("ProviderOrFranchiseCode");
                }
            }
        }

        /// <summary>
        /// Unlike the other properties here, raises PropertyChanged on every set, even when the
        /// value is unchanged.
        /// </summary>
        public string ProviderOrFranchiseCodeEmptyInfo
        {
            get { return _providerOrFranchiseCodeEmptyInfo; }
            set
            {
                _providerOrFranchiseCodeEmptyInfo = value;
                RaisePropertyChanged("ProviderOrFranchiseCodeEmptyInfo");
            }
        }

        private string _providerOrFranchiseCodeError;
        /// <summary>
        /// Set to null when the code is valid and to the localized error text when it is not, so a
        /// null value means no error is shown.
        /// </summary>
        public string ProviderOrFranchiseCodeError
        {
            get { return _providerOrFranchiseCodeError; }
            set
            {
                _providerOrFranchiseCodeError = value;
                RaisePropertyChanged("ProviderOrFranchiseCodeError");
            }
        }

        #endregion

        public RouteFranchiseDetailsViewModel(
            IServicesFacade servicesFacade,
            IVehiclesBarcodesManager vehiclesBarcodesManager,
            ISchedulesList schedulesList) : base(servicesFacade, vehiclesBarcodesManager, schedulesList)
        {
        }

        /// <summary>
        /// Checks only the length, not the characters: a code of exactly 7 or 10 characters passes
        /// and clears the error. Any other length, for example 8, sets the localized error text and
        /// returns false.
        /// </summary>
        public bool ValidateProviderOrFranchiseCode()
        {
            int providerOrFranchiseLength = ProviderOrFranchiseCode.Length;

            if (providerOrFranchiseLength == 7 || providerOrFranchiseLength == 10)
            {
                this.ProviderOrFranchiseCodeError = null;
                return true;
            }

            this.ProviderOrFranchiseCodeError = this.TextSource.GetText("Label_Item_VehicleDetail_ProviderOrFranchiseUserError");
            return false;
        }

        /// <summary>
        /// Each call of this check also refreshes ProviderOrFranchiseCodeError as a side effect of
        /// the validation.
        /// </summary>
        public override bool ConfirmOptionEnabled()
        {
            return ValidateProviderOrFranchiseCode();
        }

        /// <summary>
        /// Subclass hooks; the base overrides below do nothing but await them.
        /// </summary>
        public abstract Task FranchiseUpdateSpecificVariablesAsync();

        public abstract Task FranchiseExecuteVehicleRegisterAsync();

        public override async Task ExecuteVehicleRegisterAsync()
        {
            await FranchiseExecuteVehicleRegisterAsync();
        }

        public override async Task UpdateSpecificVariablesAsync()
        {
            await FranchiseUpdateSpecificVariablesAsync();
        }

        /// <summary>
        /// Tagged with DependsOn on ProviderOrFranchiseCode; it refreshes the available context
        /// commands so they can follow edits to the code.
        /// </summary>
        [DependsOn(nameof(ProviderOrFranchiseCode))]
        public async Task UpdateProviderOrFranchiseCodeAsync()
        {
            await UpdateAvailableContextCommandsAsync();
        }
    }
}
