/*
 * Drives the exit screen for a franchise route. It sets up the page texts, a capacity slider and
 * one plate-mismatch condition, turns scanned barcodes into the provider or franchise code, and
 * submits a vehicle exit operation. Prepare runs first and fills the user name and the code field.
 * Initialize then runs the base setup and, under a busy message, enables and validates the code
 * before loading the screen-specific values. Capacity is kept in steps of five: the slider runs
 * from 0 to 20, while the effective value and its label hold the step count times five, which is
 * what the exit operation sends.
 */
using PelviDor.Mobile.Application.Core.ViewModels.Routes.Details;
using System;
using MvvmCross;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using JalvaNex.Plugins.Barcode.Common;
using PelviDor.Mobile.Application.Core.Models.Routes.Details;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Messages.OneWay;

namespace PelviDor.Mobile.Application.ViewModels.RouteDetails
{
    public class RouteFranchiseDetailsExitViewModel : RouteFranchiseDetailsViewModel, IMvxViewModel<RouteFranchiseDetailsExitParameters>
    {
        /// <summary>
        /// Upper bound of the capacity slider, counted in steps of five rather than units; it is
        /// set to 20 when the screen loads.
        /// </summary>
        private int _vehicleCapacityMaxValue;

        public int VehicleCapacityMaxValue
        {
            get { return this._vehicleCapacityMaxValue; }
            set
            {
                this._vehicleCapacityMaxValue = value;
                this.RaisePropertyChanged(() => this.VehicleCapacityMaxValue);
            }
        }

        private decimal _minValue;

        /// <summary>
        /// Expone el valor minimo que se le carga al conttrol que se envia.
        /// </summary>
        public decimal MinValue
        {
            get { return this._minValue; }

            set
            {
                if (this._minValue != value)
                {
                    this._minValue = value;
                    this.RaisePropertyChanged(() => this.MinValue);
                }
            }
        }

        private int _decimalPlaces;

        /// <summary>
        /// Gets or sets the decimal places.
        /// </summary>
        /// <value>The decimal places.</value>
        public int DecimalPlaces
        {
            get { return this._decimalPlaces; }

            set
            {
                if (this._decimalPlaces != value)
                {
                    this._decimalPlaces = value;
                    this.RaisePropertyChanged(() => this.DecimalPlaces);
                }
            }
        }

        private int _vehicleCapacity;

        public int VehicleCapacity
        {
            get
            {
                return this._vehicleCapacity;
            }

            // Each slider change pushes the raw step count into both derived properties, and each
            // of them multiplies it by five. For 12 steps the label is built from 60 and
            // EfectiveValue becomes 60.
            set
            {
                this._vehicleCapacity = value;
                this.EfectiveValueFormatted = value.ToString();
                this.EfectiveValue = value;
                this.RaisePropertyChanged(() => this.VehicleCapacity);
            }
        }

        private string _efectiveValueFormatted;

        public string EfectiveValueFormatted
        {
            get { return this._efectiveValueFormatted; }
            set
            {
                // The guard compares the incoming step text with the whole stored label, not with
                // the previous step. So a change is skipped only when the text equals that label
                // exactly.
                if (this._efectiveValueFormatted != value)
                {
                    int number = 0;
                    // The text must parse as an integer, because Convert.ToInt32 throws a
                    // FormatException otherwise. Zero and non-zero input both end up as the step
                    // count times five.
                    if (Convert.ToInt32(value) == 0)
                    {
                        number = 0;
                    }
                    else
                    {
                        number = (Convert.ToInt32(value) * 5);
                    }

                    // The label is the localized template filled with the effective number, not
                    // with the step count.
                    this._efectiveValueFormatted = string.Format(
                    this.TextSource.GetText("Label_item_VehicleCapacityDescriptionFormatted"),
                    number);
                    this.RaisePropertyChanged(() => this.EfectiveValueFormatted);
                }
            }
        }

        private int _efectiveValue;

        public int EfectiveValue
        {
            get
            {
                return this._efectiveValue;
            }

            set
            {
                // The check compares the stored value with the incoming step times five, so
                // setting the same step again raises no change. A step of 7 stores 35.
                if (this._efectiveValue != value * 5)
                {
                    if (Convert.ToInt32(value) == 0)
                    {
                        this._efectiveValue = 0;
                    }
                    else
                    {
                        this._efectiveValue = (Convert.ToInt32(value) * 5);
                    }

                    this.RaisePropertyChanged(() => this.EfectiveValue);
                }
            }
        }

        public RouteFranchiseDetailsExitViewModel(IServicesFacade servicesFacade, IVehiclesBarcodesManager vehiclesBarcodesManager, ISchedulesList schedulesList)
        : base(servicesFacade, vehiclesBarcodesManager, schedulesList)
        {
        }

        public override async Task FranchiseUpdateSpecificVariablesAsync()
        {
            this.PageTitle = this.TextSource.GetText("Label_Page_title_VehiclesManagentDetail_Exit");

            this.SubTitle = this.TextSource.GetText("Label_item_FranchiseRoute");

            this.ProviderOrFranchiseCodeEmptyInfo = this.TextSource.GetText("Label_item_ProviderOrFranchiseCode");

            this.VehicleCapacityMaxValue = 100;

            // A full range of 100 divided into steps of five gives a slider maximum of 20.
            this.VehicleCapacityMaxValue /= 5;

            // Setting zero steps resets EfectiveValue and the label through the VehicleCapacity
            // setter.
            this.VehicleCapacity = 0;

            // Feeds the text "0" straight into the label setter, which rebuilds the label from 0
            // unless the stored label already equals "0".
            this.EfectiveValueFormatted = "0";

            await this.RaisePropertyChanged(() => this.VehicleCapacity);

            this.MinValue = 0;

            var list = new List<RouteCondition>();
            // This is the only condition built, and its text shows the route's previous plate.
            // FranchiseExecuteVehicleRegisterAsync finds it with First, which throws if no
            // plate-mismatch entry exists, so the list must keep it.
            var position = new RouteCondition()
            {
                ConditionType = RouteDetailConditionTypeEnum.PlateDoesNotMatch,
                Description = string.Format(this.TextSource.GetText("Label_item_PlateDoesNotMatch"), this.CurrentRoute.PreviousLicensePlate),
                IsSelected = false
            };
            list.Add(position);

            this.Conditions = new ObservableCollection<RouteCondition>(list);

            // Loads the shared expression store, then copies into a new list only the phrases for
            // the vehicle-exit context.
            var sentences = await this.UsualExpressionsFactory.LoadAndGetInstanceAsync();

            this.UsualSentences = new List<string>(sentences.GetUsualExpressionsByContext(UsualExpressionContextEnum.VehicleExit.GetStringVal()));
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            // The work runs inside DoWorkAsync with a loading message, so the busy state covers
            // validation and the loading of screen values.
            await this.DoWorkAsync(
                async () =>
                {
                    this.ProviderOrFranchiseCodeEnabled = true;

                    // Validation runs after the field is enabled, so it sees the code that Prepare
                    // set.
                    this.ValidateProviderOrFranchiseCode();

                    await this.UpdateSpecificVariablesAsync();
                },
                this.TextSource.GetText("Message_Busy_Loading"));
        }

        public void Prepare(RouteFranchiseDetailsExitParameters parameter)
        {
            this.UserName = parameter.Username;

            // The code field is assigned after the base Prepare call, so it starts out holding the
            // user name.
            this.Prepare(parameter.vehicleSerialize, parameter.vehicleLicensePlate);

            this.ProviderOrFranchiseCode = this.UserName;
        }

        public override async Task FranchiseExecuteVehicleRegisterAsync()
        {
            // VehicleCapacity takes EfectiveValue, which is the slider steps times five, not the
            // raw step count. The plate flag reflects whether the user ticked the mismatch
            // condition.
            var selectedOperation = new MobileOperationVehicleExitsPlatformModel()
            {
                VehicleScheduleId = this.CurrentRoute.Id.ToString(),

                VehicleLicensePlate = this.CurrentRoute.PreviousLicensePlate,

                VehicleLicensePlateIncorrect = this.Conditions.First(a => a.ConditionType == RouteDetailConditionTypeEnum.PlateDoesNotMatch).IsSelected,

                VehicleCapacity = this.EfectiveValue,

                VehicleObservations = this.Observations,

                VehicleRouteCode = this.CurrentRoute.RouteCode,

                VehicleRecordUid = this.CurrentRoute.RecordUid,

                ProviderCode = this.ProviderOrFranchiseCode
            };

            // The exit operation is processed before the schedule changes. If processing throws,
            // the next line is never reached.
            await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.VehicleExit, selectedOperation);

            // The schedule entry is marked active by its record uid only after the operation has
            // been processed.
            await this.SchedulesList.UpdateActiveStateAsync(this.CurrentRoute.RecordUid, true);
        }

        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // Empty scans are dropped with no notification.
            if (barcodeText.IsNullOrEmpty())
            {
                return;
            }

            var parseResult = await this.VehiclesBarcodesManager.ParseBarcodeAsync(barcodeText);

            // Only successful parses of Franchise, License or Provider barcodes set the code; a
            // failed parse or any other type falls through to the invalid-code message. For
            // License or Provider barcodes, every "P" is removed from Provider, so "P0012" becomes
            // "0012".
            if (parseResult.Successful && parseResult.Result.BarcodeType == VehicleBarcodeTypeEnum.Franchise)
            {
                // Franchise and User must each have at least six characters. Substring(1, 5) skips
                // the first character and keeps the next five, so "F12345" and "U67890" give
                // "1234567890".
                this.ProviderOrFranchiseCode = string.Format("{0}{1}", parseResult.Result.Franchise.Substring(1, 5), parseResult.Result.User.Substring(1, 5));
            }
            else if (parseResult.Successful && (parseResult.Result.BarcodeType == VehicleBarcodeTypeEnum.License || parseResult.Result.BarcodeType == VehicleBarcodeTypeEnum.Provider))
            {
                // Se cambia el texto de si la matricula no concuerda.
                this.ProviderOrFranchiseCode = parseResult.Result.Provider.Replace("P", string.Empty);

                if (parseResult.Result.BarcodeType == VehicleBarcodeTypeEnum.License)
                {
                    // Only the description is rewritten, showing the scanned plate without its
                    // first character. IsSelected is left as the user set it.
                    var platedDoesNotMatch = this.Conditions.FirstOrDefault(c => c.ConditionType == RouteDetailConditionTypeEnum.PlateDoesNotMatch);

                    if (platedDoesNotMatch != null)
                    {
                        platedDoesNotMatch.Description = string.Format(this.TextSource.GetText("Label_item_PlateDoesNotMatch"), parseResult.Result.LicensePlate.Substring(1));
                    }
                }
            }
            else
            {
                // The rejected scan text is included in the message, which is published through
                // the "DEFAULT" channel.
                await this.NotificationManager.DelayedPublishAsync(
                    new NotificationGenericMessage(
                        this,
                        string.Format(this.TextSource.GetText("Label_Message_InvalidCode"), barcodeText)),
                    "DEFAULT");
            }
        }
    }
}
