/*
 * Base for platform-specific route detail screens that manages the ribbon code field, its
 * validation and an init-route checkbox that bypasses the validation. Subclasses supply the
 * platform work through the two abstract methods, and the ExecuteVehicleRegisterAsync and
 * UpdateSpecificVariablesAsync overrides only forward to them. The confirm option is enabled when
 * the checkbox is checked or when ValidateRibbonCode passes, and that method also sets
 * RibbonCodeError. UpdateRibbonCodeAsync is declared dependent on RibbonCode and the checkbox; it
 * locks the ribbon field while the checkbox is checked and then refreshes the context commands.
 */
using JalvaNex.Libraries.Core.Attributes;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.RouteDetails;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.ViewModels.Routes.Details
{
    public abstract class RoutePlatformDetailsViewModel : RouteDetailsBaseViewModel
    {
        #region Attributes

        private bool _ribbonCodeEnabled;                 // Indica si el campo cinta es editable o no
        private bool _hasRibbonCodeEmptyError;           // Indica si hay error por cinta vacía
        private string _ribbonCode;                      // Cinta de la ruta
        private string _initRouteCondition;              // Condición para el checkbox de inicialización
        private bool _isInitRouteConditionChecked;       // Indica si el segundo checkbox está seleccionada y por tanto hay que alterar el comportamiento de mostrar el campo de cinta de Vehículos Nacional.
        private string _ribbonEmptyInfo = string.Empty;  // Texto informativo que indica que al dejar la cinta en blanco los bultos no expedidos se asignarán a la siguiente ruta
        private string _ribbonCodeError;

        #endregion

        #region Parameters

        /// <summary>
        /// These first three setters raise PropertyChanged only when the value actually changes,
        /// while the later properties raise it on every assignment.
        /// </summary>
        public bool RibbonCodeEnabled
        {
            get => _ribbonCodeEnabled;
            set
            {
                if (_ribbonCodeEnabled != value)
                {
                    _ribbonCodeEnabled = value;
                    RaisePropertyChanged(() => RibbonCodeEnabled);
                }
            }
        }

        public bool HasRibbonCodeEmptyError
        {
            get => _hasRibbonCodeEmptyError;
            set
            {
                if (_hasRibbonCodeEmptyError != value)
                {
                    _hasRibbonCodeEmptyError = value;
                    RaisePropertyChanged(() => HasRibbonCodeEmptyError);
                }
            }
        }

        public string RibbonCode {
            get => _ribbonCode;
            set {
                if (_ribbonCode != value) {
                    _ribbonCode = value;
                    RaisePropertyChanged(() => RibbonCode);
                }
            }
        }

        /// <summary>
        /// The initial value is string.Empty rather than null.
        /// </summary>
        public string RibbonEmptyInfo
        {
            get => _ribbonEmptyInfo;
            set
            {
                _ribbonEmptyInfo = value;
                RaisePropertyChanged(() => RibbonEmptyInfo);
            }
        }

        public string InitRouteCondition
        {
            get => _initRouteCondition;
            set
            {
                _initRouteCondition = value;
                RaisePropertyChanged(() => InitRouteCondition);
            }
        }

        public bool IsInitRouteConditionChecked
        {
            get => _isInitRouteConditionChecked;
            set
            {
                _isInitRouteConditionChecked = value;
                RaisePropertyChanged(() => IsInitRouteConditionChecked);
            }
        }

        public string RibbonCodeError
        {
            get { return _ribbonCodeError; }
            set
            {
                _ribbonCodeError = value;
                RaisePropertyChanged(() => RibbonCodeError);
            }
        }
        #endregion
        
        public RoutePlatformDetailsViewModel(IServicesFacade servicesFacade, IVehiclesBarcodesManager vehiclesBarcodesManager, ISchedulesList schedulesList) : base(servicesFacade, vehiclesBarcodesManager, schedulesList)
        {
        }

        #region Abstract methods

        public abstract Task PlatformUpdateSpecificVariablesAsync();

        public abstract Task PlatformExecuteVehicleRegisterAsync();

        #endregion

        #region Methods

        /// <summary>
        /// Valid codes are 8 to 10 characters long inclusive, so "1234567" fails and "12345678"
        /// passes. A failing code sets the red error text and returns false.
        /// </summary>
        public bool ValidateRibbonCode()
        {
            if (string.IsNullOrEmpty(this.RibbonCode) || (this.RibbonCode.Length < 8 || this.RibbonCode.Length > 10)) {
                this.RibbonCodeError = TextSource.GetText("Label_Item_VehicleDetail_RibbonCodeRedError");
                return false;
            } else if (CurrentRoute.ManagementType == RouteTypeEnum.Intervention && !string.IsNullOrEmpty(CurrentRoute.LastRibbonCode) && this.RibbonCode != CurrentRoute.LastRibbonCode)
            {
                // On an intervention route whose last ribbon code is known, a different code gets
                // the orange error text but still returns true. It is a warning that does not
                // block confirmation.
                this.RibbonCodeError = TextSource.GetText("Label_Item_VehicleDetail_RibbonCodeOrangeError");
                return true;
            }
            else {
                // Clearing the error text lets the view hide any message left over from an earlier
                // check.
                this.RibbonCodeError = null;
                return true;
            }
        }

        #endregion

        /// <summary>
        /// While the checkbox is checked, the ribbon code is not validated at all, so
        /// RibbonCodeError keeps whatever value it last had.
        /// </summary>
        public override bool ConfirmOptionEnabled()
        {
            if (this.IsInitRouteConditionChecked)
            {
                return true;
            }
            else
            {
                return this.ValidateRibbonCode();
            }
        }

        public override async Task ExecuteVehicleRegisterAsync()
        {
            await PlatformExecuteVehicleRegisterAsync();
        }
        public override async Task UpdateSpecificVariablesAsync()
        {
            await PlatformUpdateSpecificVariablesAsync();
        }

        /// <summary>
        /// The DependsOn attributes name RibbonCode and IsInitRouteConditionChecked as the
        /// properties this method relies on.
        /// </summary>
        [DependsOn(nameof(RibbonCode))]
        [DependsOn(nameof(IsInitRouteConditionChecked))]
        public async Task UpdateRibbonCodeAsync()
        {
            // The ribbon field stays editable only while the init-route checkbox is unchecked.
            RibbonCodeEnabled = !IsInitRouteConditionChecked;
            // Refreshing the context commands after each change lets the available options,
            // including confirm, reflect the new ribbon and checkbox state.
            await UpdateAvailableContextCommandsAsync();
        }
    }
}
