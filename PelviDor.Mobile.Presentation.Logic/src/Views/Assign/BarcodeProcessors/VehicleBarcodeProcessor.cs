/*
 * Barcode processor for assigning routes, built on ServiceBarcodeProcessorBase. It skips the
 * franchise question and treats license-plate barcodes as carrying no service number. For
 * route-code barcodes it selects the matching schedule instead of finishing a service assignment.
 * Parsing and classification come from an IVehiclesBarcodesManager resolved from the MvvmCross
 * container in the constructor. A match may publish the parsed license plate, then a success
 * message and an OK sound; no match gives an error sound and an invalid-code message. Other
 * barcodes go through the base finish unchanged.
 */
using System;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using MvvmCross;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Storage.Local;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Plugins.PhoneCall;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.BarcodeProcessors
{
    /// <summary>
    /// Barcode processing for services routes.
    /// </summary>
    internal class VehicleBarcodeProcessor : ServiceBarcodeProcessorBase
    {
        private readonly IVehiclesBarcodesManager _vehiclesBarcodesManager;
        protected IVehiclesBarcodesManager VehiclesBarcodesManager
        {
            get { return _vehiclesBarcodesManager; }
        }

        protected override bool ValidateIfServiceCanBeAssigned
        {
            get { return false; }
        }


        #region Constructor and destructor
        /// <summary>
        /// Initializes an instance of this class.
        /// </summary>
        public VehicleBarcodeProcessor(BarcodeProcessorParameters processorParameters, IAssignmentType assignmentTypeManager)
            : base(processorParameters, assignmentTypeManager)
        {
            _vehiclesBarcodesManager = Mvx.IoCProvider.Resolve<IVehiclesBarcodesManager>();
        }
        #endregion


        /// <summary>
        /// Gets the service number from the barcode.
        /// </summary>
        protected override async Task<string> GetServiceNumberFromBarcodeAsync(string barcode)
        {
	        // A license-plate barcode yields an empty service number instead of being parsed by
	        // the base class.
	        if (await VehiclesBarcodesManager.IsLicensePlateBarcode(barcode))
	        {
                return "";
	        }

            return await base.GetServiceNumberFromBarcodeAsync(barcode);
        }

        protected override bool MustAskForFranchise(Questions.FranchiseQuestionParams questionParams)
        {
            return false;
        }

        protected override async Task FinishBarcodeProcessAsync(string franchise, string serviceNumber, string barcode)
        {
            // Barcodes that are not route codes use the base finish, and the method returns right
            // after it.
            if (!await VehiclesBarcodesManager.IsRouteCodeBarcode(barcode))
            {
                await base.FinishBarcodeProcessAsync(franchise, serviceNumber, barcode);
                return;
            }

            bool foundRoute = false;

            // Both sides are reduced to digits before comparing, so route "R-012" and schedule
            // code "012A" both become "012" and match. Leading zeros still count, so "12" does not
            // match "012".
            string routeCodeStr = Regex.Replace((await VehiclesBarcodesManager.ParseBarcodeAsync(barcode)).Result.Route, "[^0-9]", "");

            // The first matching schedule in Routes order is selected and the loop stops there. A
            // route with no digits becomes "" and matches the first schedule whose code also has
            // no digits.
            foreach (Schedule schedule in AssignmentTypeManager.Routes)
            {
                string scheduleCodeStr = Regex.Replace(schedule.RouteCode, "[^0-9]", "");

                if (routeCodeStr == scheduleCodeStr)
                {
                    AssignmentTypeManager.SelectedRoute = schedule;
                    foundRoute = true;
                    break;
                }
            }

            if (foundRoute)
            {
                // A barcode can be both a route code and a license plate. In that case it is
                // parsed again to publish the plate.
                if (await VehiclesBarcodesManager.IsLicensePlateBarcode(barcode))
                {
                    string licensePlate = (await VehiclesBarcodesManager.ParseBarcodeAsync(barcode)).Result.LicensePlate;
                    // A single leading "M" is removed, so "M1234ABC" becomes "1234ABC".
                    if (licensePlate.StartsWith("M"))
                        licensePlate = licensePlate.Remove(0, 1);

                    // The plate message goes to the processor's NotificationsContext, while the
                    // success message below goes to "DEFAULT".
                    await NotificationManager.DelayedPublishAsync(new NotificationProcessBarcodeCompleteMessage(this, licensePlate), NotificationsContext, true);
                }

                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_BarcodeCorrect")), "DEFAULT", true);

                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Ok);
            }
            else
            {
                // With no match, SelectedRoute is left as it was. The error sound plays before the
                // message, the reverse of the success order.
                await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, string.Format(TextSource.GetText("Label_Message_InvalidCode"), barcode)), "DEFAULT", true);
            }
        }
    }
}
