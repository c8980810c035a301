/*
 * Keeps one shared instance of each screen's presentation object and adds helpers that turn a
 * ServiceEntity into icon names, localized titles and category codes. PresentationContainer builds
 * every presentation once in its static constructor and hands them out through static getters.
 * PresentationExtensions resolves the text binder and notification service from the MvvmCross IoC
 * container on each access. It uses them to ask the user to confirm cancelling the current
 * execution, and to cancel it and announce that. Callers are expected to ask first and then
 * cancel.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Presentation.Logic.Views.Details;
using JalvaNex.Plugins.Notification;
using MvvmCross;
using PelviDor.Mobile.Presentation.Logic.Views.Main;
using PelviDor.Mobile.Presentation.Logic.Views.Amounts;
using PelviDor.Mobile.Presentation.Logic.Views.Signature;
using PelviDor.Mobile.Presentation.Logic.Views.Photos;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Views.Assign;
using PelviDor.Mobile.Presentation.Logic.Views.ReturnPicking;
using PelviDor.Mobile.Presentation.Logic.Views.Initialization;
using PelviDor.Mobile.Presentation.Logic.Views.Operations;
using PelviDor.Mobile.Presentation.Logic.Views.Statistics;
using PelviDor.Mobile.Presentation.Logic.Views.Relays;
using PelviDor.Mobile.Presentation.Logic.Views.Payment;
using PelviDor.Mobile.Presentation.Logic.Views.Confirmations;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Business.Entities.Operation.Payment;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Presentation.Logic.Views.CheckList;


namespace PelviDor.Mobile.Presentation.Logic.Common
{
    /// <summary>
    /// Each presentation here lives for the whole process and is shared by every caller, so state
    /// held inside a presentation carries over between uses of its screen.
    /// </summary>
    public static class PresentationContainer
    {
        #region Class Fields
        /// <summary>
        /// Each field is filled by the static constructor and then read through the matching getter
        /// below.
        /// </summary>
        private static ServiceDetailsPresentation _detailsPresentation;
        private static MainPresentation _mainPresentation;
        private static ServiceAmountsPresentation _amountsPresentation;
        private static ServiceSignaturesPresentation _signaturePresentation;
        private static ServiceAssignmentPresentation _assignPresentation;
        private static ServiceFreePhotosPresentation _freePhotosPresentation;
        private static ServiceSequentialPhotosPresentation _sequentialPhotosPresentation;
        private static ServiceReturnPickingsPresentation _returnPickingsPresentation;
        private static InitializationPresentation _initializationPresentation;
        private static OperationsHistoryPresentation _operationsHistoryPresentation;
        private static StatisticsHistoryPresentation _statisticsHistoryPresentation;
        private static InternalMessagesPresentation _internalMessagesPresentation;
        private static TasksPresentation _tasksPresentation;
        private static PaymentPresentation _paymentPresentation;
        private static ServiceConfirmationsPresentation _serviceConfirmationsPresentation;
        private static ServicePreCheckListPresentation _servicePreCheckListPresentation;
        private static ServicePostCheckListPresentation _servicePostCheckListPresentation;
        #endregion

        /// <summary>
        /// A static constructor runs once, before the first access to any member, so every
        /// presentation exists before the first getter returns.
        /// </summary>
        static PresentationContainer()
        {
            // Logs the stack trace at that moment, which records the call path that first touched
            // the class; the returned task is not awaited, so construction continues without
            // waiting for the log write.
            LoggingManager.Instance.InfoAsync(string.Format("PresentationContainer.ctor: \n {0}", Environment.StackTrace));

            // The string passed to each presentation is the same one its getter uses as a
            // fallback, so a rebuilt instance gets the same argument.
            _detailsPresentation = new ServiceDetailsPresentation("Details");
            _mainPresentation = new MainPresentation("main");
            _amountsPresentation = new ServiceAmountsPresentation("Amounts");
            _signaturePresentation = new ServiceSignaturesPresentation("Signature");
            _assignPresentation = new ServiceAssignmentPresentation("assignment");
            _freePhotosPresentation = new ServiceFreePhotosPresentation("photos");
            _sequentialPhotosPresentation = new ServiceSequentialPhotosPresentation("photos");
            _returnPickingsPresentation = new ServiceReturnPickingsPresentation("returnpickings");
            // This is the only presentation created without a string argument, both here and in
            // its getter.
            _initializationPresentation = new InitializationPresentation();
            _operationsHistoryPresentation = new OperationsHistoryPresentation("OperationsHistory");
            _statisticsHistoryPresentation = new StatisticsHistoryPresentation("StatsHistory");
            _internalMessagesPresentation = new InternalMessagesPresentation("internalmessages");
            _tasksPresentation = new TasksPresentation("tasks");
            _paymentPresentation = new PaymentPresentation("payment");
            _serviceConfirmationsPresentation = new ServiceConfirmationsPresentation("confirmations");
            _servicePreCheckListPresentation = new ServicePreCheckListPresentation("prechecklist");
            _servicePostCheckListPresentation = new ServicePostCheckListPresentation("postchecklist");
        }

        #region Public properties
        public static ServiceDetailsPresentation ServiceDetails
        {
            // Returns the instance from the static constructor; if the field is null, a new one is
            // built with the same argument and stored, so later reads return that object.
            get { return _detailsPresentation ?? (_detailsPresentation = new ServiceDetailsPresentation("Details")); }
        }
        public static MainPresentation Main
        {
            get { return _mainPresentation ?? (_mainPresentation = new MainPresentation("main")); }
        }
        public static ServiceAmountsPresentation ServiceAmounts
        {
            get { return _amountsPresentation ?? (_amountsPresentation = new ServiceAmountsPresentation("Amounts")); }
        }
        public static ServiceSignaturesPresentation Signature
        {
            get { return _signaturePresentation ?? (_signaturePresentation = new ServiceSignaturesPresentation("Signature")); }
        }
        public static ServiceAssignmentPresentation Assignment
        {
            get { return _assignPresentation ?? (_assignPresentation = new ServiceAssignmentPresentation("assignment")); }
        }
        public static ServiceFreePhotosPresentation FreePhotos
        {
            get { return _freePhotosPresentation ?? (_freePhotosPresentation = new ServiceFreePhotosPresentation("photos")); }
        }
        public static ServiceSequentialPhotosPresentation SequentialPhotos
        {
            get { return _sequentialPhotosPresentation ?? (_sequentialPhotosPresentation = new ServiceSequentialPhotosPresentation("photos")); }
        }
        public static ServiceReturnPickingsPresentation ReturnPickings
        {
            get { return _returnPickingsPresentation ?? (_returnPickingsPresentation = new ServiceReturnPickingsPresentation("returnpickings")); }
        }
        public static InitializationPresentation Initialization
        {
            get { return _initializationPresentation ?? (_initializationPresentation = new InitializationPresentation()); }
        }
        public static OperationsHistoryPresentation OperationsHistory
        {
            get { return _operationsHistoryPresentation ?? (_operationsHistoryPresentation = new OperationsHistoryPresentation("OperationsHistory")); }
        }
        public static StatisticsHistoryPresentation StatisticsHistory
        {
            get { return _statisticsHistoryPresentation ?? (_statisticsHistoryPresentation = new StatisticsHistoryPresentation("StatsHistory")); }
        }
        public static InternalMessagesPresentation InternalMessages
        {
            get { return _internalMessagesPresentation ?? (_internalMessagesPresentation = new InternalMessagesPresentation("internalmessages")); }
        }
        public static TasksPresentation Tasks
        {
            get { return _tasksPresentation ?? (_tasksPresentation = new TasksPresentation("tasks")); }
        }
        public static PaymentPresentation Payment
        {
            get { return _paymentPresentation ?? (_paymentPresentation = new PaymentPresentation("payment")); }
        }
        public static ServiceConfirmationsPresentation ConfirmationsPresentation
        {
            get { return _serviceConfirmationsPresentation ?? (_serviceConfirmationsPresentation = new ServiceConfirmationsPresentation("confirmations")); }
        }
        public static ServicePreCheckListPresentation PreCheckListPresentation
        {
            get { return _servicePreCheckListPresentation ?? (_servicePreCheckListPresentation = new ServicePreCheckListPresentation("prechecklist")); }
        }
        public static ServicePostCheckListPresentation PostCheckListPresentation
        {
            get { return _servicePostCheckListPresentation ?? (_servicePostCheckListPresentation = new ServicePostCheckListPresentation("postchecklist")); }
        }
        #endregion
    }

    public static class PresentationExtensions
    {
        /// <summary>
        /// Resolved from the MvvmCross IoC container on every read, not cached, so it reflects
        /// whatever is registered at the time of the call.
        /// </summary>
        public static ITextLanguageBinder TextSource
        {
            get
            {
                return (ITextLanguageBinder)Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            }
        }

        /// <summary>
        /// Also resolved on every read; the cancel helpers below publish their messages through
        /// this service.
        /// </summary>
        public static INotificationService NotificationService
        {
            get
            {
                return Mvx.IoCProvider.Resolve<INotificationService>();
            }
        }

        /// <summary>
        /// Returns a drawable icon name, or an empty string when the service has no GPS location.
        /// For example, a located delivery with a point corner gives the green icon. A located
        /// pickup with a point corner gives the blue one. A located service without a point corner
        /// gives the plain icon, whatever its type.
        /// </summary>
        public static string GetGpsLocationIcon(this ServiceEntity service)
        {
            if (!service.HasGpsLocation)
            {
                return "";
            }
            // The delivery-versus-other split only applies when the service has a point corner.
            if (service.HasPointCorner())
            {
                if (!service.IsDeliveryType())
                {
                    return "ic_notif_location_blue";
                }
                return "ic_notif_location_green";
            }
            return "ic_notif_location";
        }

        /// <summary>
        /// Only the two non-documented service types get a localized title; every other type
        /// returns an empty string, so callers can treat empty as no title.
        /// </summary>
        public static string GetNonDocumentedTitle(this ServiceEntity service)
        {
            switch (service.ServiceType)
            {
                case ServiceTypeEnum.NonDocumentedDelivery:
                    {
                        return TextSource.GetText("ServiceDetailsController_NonDocumentedDelivery");
                    }
                case ServiceTypeEnum.NonDocumentedPicking:
                    {
                        return TextSource.GetText("ServiceDetailsController_NonDocumentedPicking");
                    }
                default:
                    return "";
            }
        }


        /// <summary>
        /// Any type other than Delivery, including the non-documented ones, gets the
        /// pending-pickings text.
        /// </summary>
        public static string GetOngoingServiceTypeTitle(this ServiceEntity service)
        {
            if (service.ServiceType != ServiceTypeEnum.Delivery)
            {
                return TextSource.GetText("ServiceDetailsController_Notification_PendingPickings");
            }
            else
            {
                return TextSource.GetText("ServiceDetailsController_Notification_PendingDeliveries");
            }
        }


        /// <summary>
        /// Publishes a cancel-confirmation message and returns the user's answer, with the given
        /// parameters carried along in the message.
        /// </summary>
        public static async Task<NotificationResultWithParameters> AskForCurrentExecutionCancelationAsync(MobilePaymentStateEnum paymentState, params object[] parameters)
        {
            NotificationResultWithParameters result = null;

            // The late-execution check comes first, so an active late operation gets the
            // queued-services warning even when the payment state is Register.
            if (CurrentExecution.Instance.ExecutionActive && CurrentExecution.Instance.Execution.OperationLate)
            {
                result = await NotificationService.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage(null, TextSource.GetText("Message_Question_ConfirmLooseChangesQueuedServices"), parameters));
            }
            else if (paymentState == MobilePaymentStateEnum.Register)
            {
                // Reached only when there is no active late execution and the payment is in the
                // Register state; the text then also warns that the payment changes will be lost.
                result = await NotificationService.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage(null, TextSource.GetText("Message_Question_ConfirmLooseChangesAndPayment"), parameters));
            }
            else
            {
                // In the remaining case, the message is built without custom text.
                result = await NotificationService.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage(null, parameters));
            }

            return result;
        }

        /// <summary>
        /// Cancels the current execution and then announces it. By default the announcement asks to
        /// return to the main screen and uses an empty notification context.
        /// </summary>
        public static async Task CancelCurrentExecutionAsync(object sender, bool gotoMain = true, string notificationContext = "")
        {
            // Cancellation is awaited before publishing, so listeners that react to the cancel
            // message see the execution already cancelled.
            await CurrentExecution.Instance.CancelExecutionAsync();

            await NotificationService.PublishAsync(new NotificationCancelMessage(sender, gotoMain), notificationContext);
        }

        /// <summary>
        /// Returns a category code for the source side, based on the service type and whether
        /// CustomerPhone is set. A picking gives "9" with a phone and "5" without. Any other type
        /// gives "10" with a phone and "6" without.
        /// </summary>
        internal static string GetSourceDetailCategory(this ServiceEntity service)
        {
            if (service.ServiceType == ServiceTypeEnum.Picking)
            {
                if (!service.CustomerPhone.IsNullOrEmpty())
                {
                    return "9";
                }
                else
                {
                    return "5";
                }
            }
            else
            {
                if (!service.CustomerPhone.IsNullOrEmpty())
                {
                    return "10";
                }
                else
                {
                    return "6";
                }
            }
        }

        /// <summary>
        /// Mirrors GetSourceDetailCategory with the codes swapped and uses Customer2Phone instead.
        /// A picking gives "10" with a phone and "6" without. Any other type gives "9" with a phone
        /// and "5" without. For example, a picking where both phones are set gets "9" for its
        /// source and "10" for its destination.
        /// </summary>
        internal static string GetDestinationDetailCategory(this ServiceEntity service)
        {
            if (service.ServiceType == ServiceTypeEnum.Picking)
            {
                if (!service.Customer2Phone.IsNullOrEmpty())
                {
                    return "10";
                }
                else
                {
                    return "6";
                }
            }
            else
            {
                if (!service.Customer2Phone.IsNullOrEmpty())
                {
                    return "9";
                }
                else
                {
                    return "5";
                }
            }

        }
    }
}
