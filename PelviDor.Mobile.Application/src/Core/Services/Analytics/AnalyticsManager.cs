/*
 * Turns view model navigation and toolbar events into fixed analytics names and forwards them to
 * the activity log of LoggingManager.Instance. Three static read-only tables do the translation:
 * screen names keyed by the runtime view model type name, optionally followed by "_" and a
 * navigation hint; view names keyed by enum member names; and option names keyed by toolbar item
 * ids. The public methods resolve names through the private Get...Name helpers and skip logging
 * whenever a required name is empty. HostViewModel is never logged as a screen itself: on cancel
 * its hosted view model is used instead, and while its menu options are visible three toolbar
 * items count under MenuOptions. No mutable state is kept.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.ViewModels;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.Core.ViewModels;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
using PelviDor.Mobile.Application.Core.ViewModels.Routes.ExtraRoutes;
using PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Application.ViewModels.RouteDetails;
using PelviDor.Mobile.Application.ViewModels.Routes;
using PelviDor.Mobile.Application.ViewModels.Routes.ExtraRoutes;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Views.Operations;

namespace PelviDor.Mobile.Application.Core.Services.Analytics
{
    public class AnalyticsManager : IAnalyticsManager
    {
        #region Fields

        // This Hints are used to decide in ViewModels what to do.

        public const string UserConfigurationHint = nameof(UserConfigurationHint);
        /// <summary>
        /// A view model passes one of these hint constants as the hint, and it becomes the suffix
        /// of a _screenNames key. For example, MainViewModel with hint ReorderServicesHint forms
        /// "MainViewModel_ReorderServicesHint", which logs as "ReorderServicesView". Because of
        /// nameof, each value equals the constant's own name.
        /// </summary>
        public const string ReorderServicesHint = nameof(ReorderServicesHint);
        public const string ServiceInfoHint = nameof(ServiceInfoHint);
        public const string OperationDetailSignaturesHint = nameof(OperationDetailSignaturesHint);
        public const string OperationDetailPhotosHint = nameof(OperationDetailPhotosHint);
        /// <summary>
        /// GetOptionName returns this id unchanged before consulting _toolbarOptionsNames, which
        /// has no "Back" entry, so a back press logs the option "Back".
        /// </summary>
        public const string BackToolbarItem = "Back";
        public const string DetailPickingViewName = "PickingView";
        public const string DetailDeliveryViewName = "DeliveryView";

        /// <summary>
        /// Each key is either a class name from nameof or "ClassName_Suffix", where the suffix is a
        /// hint constant or an enum member name produced by string interpolation; for example,
        /// "SelfAssignViewModel_Delivery" maps to "DeliveryAssignment". The logged name is set per
        /// entry and need not match the suffix: the RouteToPlatform entry logs
        /// "ArrivalFromPlatform". A view model missing from this table is logged under its raw type
        /// name, so adding an entry renames its events. The collection initializer calls Add, so a
        /// duplicate key would throw when the type is first initialized.
        /// </summary>
        private static readonly IDictionary<string, string> _screenNames =
            new Dictionary<string, string>
            {
                // When there's no ViewModel overriden name you can you the ViewModel Name
                { nameof(AboutViewModel), "About" },
                { nameof(AcceptanceTermsViewModel), "ServiceContractPreview" },
                { nameof(AnomalyViewModel), "Anomaly" },
                { nameof(AnomalySelectionViewModel), "AnomalySelection" },
                { nameof(ConfigurationViewModel), "Configuration" },
                { $"{nameof(ConfigurationViewModel)}_{UserConfigurationHint}", "UserConfiguration" },
                { nameof(ConfirmRouteViewModel), "ConfirmRoute" },
                { nameof(ExecutionDocumentPreviewsViewModel), "ServiceDocumentPreview" },
                {
                    $"{nameof(ExecutionSignaturesPreviewsViewModel)}_{SignatureCaptureTypeEnum.StampPhoto}",
                    "ServiceStampPhotoPreview"
                },
                {
                    $"{nameof(ExecutionSignaturesPreviewsViewModel)}_{SignatureCaptureTypeEnum.MailBoxPhoto}",
                    "ServiceMailBoxPreview"
                },
                {
                    $"{nameof(ExecutionSignaturesPreviewsViewModel)}_{SignatureCaptureTypeEnum.Signature}",
                    "ServiceSignaturePreview"
                },
                { nameof(ExtraRouteProviderViewModel), "AddVehicleProvider" },
                { nameof(ExtraRouteBaseViewModel), "AddVehicleRoute" },
                { nameof(FileUploadViewModel), "UploadFiles" },
                { nameof(InitializationViewModel), "Splash" },
                { nameof(LoginViewModel), "Login" },
                { nameof(MainViewModel), "ServicesLists" },
                { $"{nameof(MainViewModel)}_{ReorderServicesHint}", "ReorderServicesView" },
                { nameof(ManifestDeliveriesViewModel), "ManifestDeliveries" },
                { nameof(MapsViewModel), "ServicesMap" },
                { nameof(MessagesViewModel), "MessagesList" },
                {
                    $"{nameof(OperationDetailViewModel)}_{OperationDetailSignaturesHint}",
                    "OperationHistorySignaturesPreview"
                },
                { $"{nameof(OperationDetailViewModel)}_{OperationDetailPhotosHint}", "OperationHistoryPhotosPreview" },
                { nameof(OperationsHistoryViewModel), "OperationsHistory" },
                { nameof(PaymentViewModel), "ServicePayment" },
                { nameof(PlanRouteViewModel), "PlanRoute" },
                { nameof(PlanRouteSelectServicesViewModel), "PlanRouteSelectServices" },
                { nameof(PlannedRouteMapViewModel), "PlannedRouteMap" },
                { nameof(PhotoSequencialCaptureViewModel), "ServiceAddDocumentCapture" },
                { nameof(PhotoFreeCaptureViewModel), "ServiceAddPhoto" },
                { nameof(PostCheckListViewModel), "ServicePostCheckList" },
                { nameof(PreCheckListViewModel), "ServicePreCheckList" },
                { nameof(ReorderPlannedRouteViewModel), "ReorderPlannedRoute" },
                { nameof(RoutesViewModel), "VehiclesLists" },
                { nameof(RoutePlatformDetailsEntryViewModel), "VehicleEntry" },
                { nameof(RoutePlatformDetailsExitViewModel), "VehicleExit" },
                { nameof(ReturnPickingsViewModel), "ServiceReturnPicking" },
                // With different Self Assign Assignments the screen name will be:
                // SelfAssignViewModel + Assignment value  -> e. g. "SelfAssignViewModel_Assignment"
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.RouteToPlatform}",
                    "ArrivalFromPlatform"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.ArrivalFromPlatform}",
                    "ArrivalToPlatform"
                },
                { $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.Delivery}", "DeliveryAssignment" },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.DeliveriesFinished}",
                    "MarkDeliveries"
                },
                { $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.PickingToPlatform}", "PlatformPicking" },
                { $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.Return}", "ReopenDelivery" },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.PlatformToRoute}",
                    "DepartureToPlatform"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.PickingsFinished}",
                    "MarkPickings"
                },
                { $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.Picking}", "PickingAssignment" },
                { $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.PlatformPass}", "PassThroughPlatform" },
                { $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.PlatformReview}", "ReviewInPlatform" },
                { $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.PlatformWithhold}", "WithholdInPlatform" },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.DestinationPointCorner}",
                    "PreClassifyPlatform"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.ConfirmPickings}",
                    "ConfirmPickings"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.ConfirmDeliveries}",
                    "ConfirmDeliveries"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.FinishTransitByPointCorner}",
                    "RemoveFromPointCorner"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.TransitByPointCorner}",
                    "AssignInPointCorner"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.Load}",
                    "LoadVehicle"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.Unload}",
                    "UnloadVehicle"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.PickAndAssignDeliveryForDistribution}",
                    "PickAndAssignDeliveryForDistribution"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.ReceiveAndAssignDeliveryForDistribution}",
                    "ReceiveAndAssignDeliveryForDistribution"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.RegressionStates}",
                    "RegressionStates"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.DepartureToPointCornerDestination}",
                    "DepartureToPointCornerDestination"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.DepositDeliveriesInPointCorner}",
                    "DepositDeliveriesInPointCorner"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.ArrivalFromPointCornerDestination}",
                    "ArrivalFromPointCornerDestination"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.AssignPickingsInPointCorner}",
                    "AssignPickingsInPointCorner"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.RemovePickingsFromPointCorner}",
                    "RemovePickingsFromPointCorner"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.ArrivalFromPointCornerOrigin}",
                    "ArrivalFromPointCornerOrigin"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.FinishServicesInPuntoCorner}",
                    "MarkServices"
                },
                {
                    $"{nameof(SelfAssignViewModel)}_{ServiceAssignmentTypeEnum.FinishTransitByTransporter}",
                    "MarkTransit"
                },
                { nameof(ServicesDetailViewModel), "ServiceDetails" },
                { nameof(ServicesConfirmationViewModel), "ServiceInstantConfirmation" },
                { $"{nameof(ServicesDetailViewModel)}_{ServiceInfoHint}", "ServiceInformation" },
                { nameof(SignatureViewModel), "ServiceProof" },
                { nameof(SignatureCaptureViewModel), "ServiceAddSignature" },
                { nameof(SolveDirectionsViewModel), "SolveDirections" },
                { nameof(StatisticsViewModel), "DailyStats" },
                { nameof(StreetViewModel), "StreetView" },
                { nameof(TaskChangeStateViewModel), "TaskEdit" },
                { nameof(TaskNewViewModel), "TaskNew" },
                { nameof(TasksViewModel), "TasksLists" },
                { nameof(ValorizationViewModel), "ServiceAmounts" },
                { nameof(VolumesReceivedViewModel), "VolumesReceived" }
            };

        /// <summary>
        /// Maps toolbar item ids to logged option names using the default case-sensitive string
        /// comparison. Several ids share a name: MENUITEMID_FORCESYNC, MENUITEMID_REFRESH,
        /// MENUITEMID_CONFIRMPAYMENT and MENUITEMID_UPDATEUSERS all log "Resync", so the log alone
        /// cannot tell them apart. An id missing here gives an empty option name, and
        /// ToolbarItemAsync then logs nothing.
        /// </summary>
        private static readonly IDictionary<string, string> _toolbarOptionsNames = new Dictionary<string, string>
                                                                                   {
                                                                                       { "MENUITEMID_ACCEPTALL", "AcceptAll" },
                                                                                       { "MENUITEMID_ADDINCIDENT", "AddIssue" },
                                                                                       { "MENUITEMID_ADDPHOTOS", "AddPhoto" },
                                                                                       { "MENUITEMID_ADDTASK", "New" },
                                                                                       { "MENUITEMID_ADD_EXTR_PLATFORM_ROUTE", "AddNewPlatformRoute" },
                                                                                       { "MENUITEMID_ADD_EXTRA_FRANCHISE_ROUTE", "AddNewFranchiseRoute" },
                                                                                       { "MENUITEMID_ADVANCE", "Forward" },
                                                                                       { "MENUITEMID_BARCODE", "Scan" },
                                                                                       { "MENUITEMID_BARCODEREADTYPE", "SwitchBarcodeMode" },
                                                                                       { "MENUITEMID_CANCEL", "Cancel" },
                                                                                       { "MENUITEMID_CANCELPAYMENT", "Cancel" },
                                                                                       { "MENUITEMID_CLEAN", "Delete" },
                                                                                       { "MENUITEMID_CONFIGURATION", "Configuration" },
                                                                                       { "MENUITEMID_CONFIMRALLASSIGNMENTS", "ConfirmAll" },
                                                                                       { "MENUITEMID_CONFIRM", "Accept" },
                                                                                       { "MENUITEMID_CONFIRMPAYMENT", "Resync" },
                                                                                       { "MENUITEMID_DELETEALL", "DeleteAll" },
                                                                                       { "MENUITEMID_DELETELASTSTOP", "Delete" },
                                                                                       { "MENUITEMID_DELETEREADMESSAGES", "DeleteRead" },
                                                                                       { "MENUITEMID_DELETESELECTED", "DeleteSelected" },
                                                                                       { "MENUITEMID_DELETESERVICE", "DeleteService" },
                                                                                       { "MENUITEMID_ENVELOPE", "AddEnvelope" },
                                                                                       { "MENUITEMID_EXIT", "Exit" },
                                                                                       { "MENUITEMID_FILEUPLOAD", "Upload" },
                                                                                       { "MENUITEMID_FORCESYNC", "Resync" },
                                                                                       { "MENUITEMID_FRANCHISESELECTION", "SelectFQ" },
                                                                                       { "MENUITEMID_LOGINWITHFULLSYNC", "EnterAndResync" },
                                                                                       { "MENUITEMID_LOGOFF", "Logout" },
                                                                                       { "MENUITEMID_MARKSERVICESALLREAD", "ReadAll" },
                                                                                       { "MENUITEMID_MANUALORDERSERVICES", "ManualReorderServices" },
                                                                                       { "MENUITEMID_ORDERSERVICES", "Grouped" },
                                                                                       { "MENUITEMID_PLANROUTE", "PlanRoute" },
                                                                                       { "MENUITEMID_READALLMESSAGES", "ReadAll" },
                                                                                       { "MENUITEMID_REFRESH", "Resync" },
                                                                                       { "MENUITEMID_REMOVESERVICE", "RemoveService" },
                                                                                       { "MENUITEMID_REQUESTPAYMENT", "Accept" },
                                                                                       { "MENUITEMID_REORDERSTOPS", "ReorderStops" },
                                                                                       { "MENUITEMID_ROTATE_SIGNATURE", "Rotate" },
                                                                                       { "MENUITEMID_SEARCH", "Search" },
                                                                                       { "MENUITEMID_SELECTALLFILES", "SelectAll" },
                                                                                       { "MENUITEMID_SELECTFROMMAP", "SelectFromMap" },
                                                                                       { "MENUITEMID_SHARE", "Upload" },
                                                                                       { "MENUITEMID_SHOWADDRESS", "ShowDirections" },
                                                                                       { "MENUITEMID_SHOWFIELDS", "ShowFields" },
                                                                                       { "MENUITEMID_SHOWMAPS", "ShowMap" },
                                                                                       { "MENUITEMID_SHOWONLYAMOUNTS", "ShowOnlyAmounts" },
                                                                                       { "MENUITEMID_PHOTOS", "ShowOperationPhotos" },
                                                                                       { "MENUITEMID_SIGNATURES", "ShowOperationSignatures" },
                                                                                       { "MENUITEMID_SOLVEDIRECTION", "SolveDirection" },
                                                                                       { "MENUITEMID_TAKEPHOTO", "Photo" },
                                                                                       { "MENUITEMID_UNSELECTALLFILES", "DeselectAll" },
                                                                                       { "MENUITEMID_UPDATEUSERS", "Resync" },
                                                                                       { "MENUITEMID_USUALEXPRESSIONS", "FrequentPhrases" },
                                                                                       { "MENUITEMID_VIEWSERVICES", "ShowServices" },
                                                                                       { "MENUITEMID_VIEWSERVICESLIST", "ShowServicesList" },
                                                                                       { "MENUITEMID_VIEWUSERS", "ShowOtherUsers" },
                                                                                       { "MENUITEMID_WITHOLDINPLATFORM", "WitholdInPlatform" }
                                                                                   };

        /// <summary>
        /// Keyed only by member names drawn from FileUploadTypeEnum, SignatureCaptureTypeEnum,
        /// MessageTypeEnum, OperationTypesViewEnum and RouteTypeEnum. A viewId matches when it
        /// equals a member name, and the enum type plays no part in the lookup; for example,
        /// "Arrival" resolves to "VehiclesEntryView". Ids not listed here are logged exactly as
        /// given.
        /// </summary>
        private static readonly IDictionary<string, string> _viewsNames = new Dictionary<string, string>
                                                                          {
                                                                              {
                                                                                  FileUploadTypeEnum.Activities.ToString(),
                                                                                  "ActivitiesView"
                                                                              },
                                                                              {
                                                                                  FileUploadTypeEnum.Database.ToString(),
                                                                                  "DatabaseView"
                                                                              },
                                                                              {
                                                                                  FileUploadTypeEnum.Documents.ToString(),
                                                                                  "DocumentsView"
                                                                              },
                                                                              {
                                                                                  FileUploadTypeEnum.Logs.ToString(),
                                                                                  "LogsView"
                                                                              },
                                                                              {
                                                                                  FileUploadTypeEnum.MOBackups.ToString(),
                                                                                  "MOBackupsView"
                                                                              },
                                                                              {
                                                                                  FileUploadTypeEnum.Photo.ToString(),
                                                                                  "ImagesView"
                                                                              },
                                                                              {
                                                                                  FileUploadTypeEnum.Signature.ToString(),
                                                                                  "SignaturesView"
                                                                              },
                                                                              {
                                                                                  SignatureCaptureTypeEnum.MailBoxPhoto
                                                                                                          .ToString(),
                                                                                  "ServiceMailBoxPhoto"
                                                                              },
                                                                              {
                                                                                  SignatureCaptureTypeEnum.OnBehalfSignature
                                                                                                          .ToString(),
                                                                                  "ServiceAuthorized"
                                                                              },
                                                                              {
                                                                                  SignatureCaptureTypeEnum.StampPhoto.ToString(),
                                                                                  "ServiceStampPhoto"
                                                                              },
                                                                              {
                                                                                  SignatureCaptureTypeEnum.Signature.ToString(),
                                                                                  "ServiceSignature"
                                                                              },
                                                                              {
                                                                                  MessageTypeEnum.Messages.ToString(),
                                                                                  "MessagesView"
                                                                              },
                                                                              {
                                                                                  MessageTypeEnum.MessagesUnreadByApp
                                                                                                 .ToString(),
                                                                                  "MessagesUnreadView"
                                                                              },
                                                                              {
                                                                                  MessageTypeEnum.Tasks.ToString(),
                                                                                  "TasksView"
                                                                              },
                                                                              {
                                                                                  MessageTypeEnum.TasksNotRealized.ToString(),
                                                                                  "TasksLateView"
                                                                              },
                                                                              {
                                                                                  OperationTypesViewEnum.FinishedDeliveries.ToString(),
                                                                                  "FinishedDeliveriesView"
                                                                              },
                                                                              {
                                                                                  OperationTypesViewEnum.FinishedPickings.ToString(),
                                                                                  "FinishedPickingsView"
                                                                              },
                                                                              {
                                                                                  OperationTypesViewEnum.Pending.ToString(),
                                                                                  "PendingToUploadView"
                                                                              },
                                                                              {
                                                                                  RouteTypeEnum.Arrival.ToString(),
                                                                                  "VehiclesEntryView"
                                                                              },
                                                                              {
                                                                                  RouteTypeEnum.Departure.ToString(),
                                                                                  "VehiclesExitView"
                                                                              }
                                                                          };

        /// <summary>
        /// These fixed screen names are logged directly, without going through _screenNames, and
        /// nameof makes each value its own identifier, so MenuOptions logs as "MenuOptions".
        /// </summary>
        private const string MenuOptions = nameof(MenuOptions);
        private const string SearchServicesDialog = nameof(SearchServicesDialog);
        private const string ShowServicesFieldsDialog = nameof(ShowServicesFieldsDialog);
        private const string VehiclesSearchDialog = nameof(VehiclesSearchDialog);

        #endregion

        #region Methods

        /// <summary>
        /// Resolves the screen name for a view model and an optional hint, and an empty result is
        /// the signal callers use to skip logging. The runtime type name is used, so a subclass is
        /// looked up under its own name and not its base class's. With a hint, the composed key
        /// replaces the plain name: MainViewModel with hint "ReorderServicesHint" gives
        /// "ReorderServicesView", while an unknown hint "X" yields the raw key "MainViewModel_X"
        /// rather than falling back to "ServicesLists".
        /// </summary>
        private static string GetScreenName(ViewModel viewModel, string hint)
        {
            // Some ViewModels are not supposed to be logged
            if (viewModel == null || viewModel is HostViewModel)
            {
                // Null and HostViewModel both yield the empty string, which each caller tests
                // before logging.
                return string.Empty;
            }

            // ReSharper disable once PossibleNullReferenceException
            string name = viewModel.GetType().Name;

            // The hint is appended with an underscore only when present, so a null or empty hint
            // leaves the plain type name as the key.
            if (!hint.IsNullOrEmpty())
            {
                name = $"{name}_{hint}";
            }

            // ContainsKey and then the indexer look up the same key twice, and because the table
            // is static and never modified, the second lookup finds what the first did.
            if (_screenNames.ContainsKey(name))
            {
                // ReSharper disable once PossibleNullReferenceException
                return _screenNames[name];
            }

            // An unmapped name is returned as it is, with any hint suffix still attached.
            return name;
        }

        /// <summary>
        /// Maps a view id to its logged view name. A null or empty id gives "", which stops
        /// ViewSwitchedAsync but not ToolbarItemAsync. Known ids are translated, and any other id
        /// is returned unchanged.
        /// </summary>
        private static string GetViewName(string viewId, string hint)
        {
            if (viewId.IsNullOrEmpty())
            {
                return "";
            }

            string name = viewId;

            // Matching is on the whole id and is case-sensitive: "Photo" gives "ImagesView", but
            // "photo" is returned unchanged.
            if (_viewsNames.ContainsKey(viewId))
            {
                // ReSharper disable once PossibleNullReferenceException
                return _viewsNames[viewId];
            }

            return name;
        }

        /// <summary>
        /// Maps a toolbar item id to its logged option name. "Back" is checked first and returned
        /// as it is, while null, empty or unknown ids give "", which makes ToolbarItemAsync skip
        /// logging.
        /// </summary>
        private static string GetOptionName(string toolbarItemId)
        {
            // The return and close buttons are not overriden at each ViewModel

            if (toolbarItemId == BackToolbarItem)
            {
                return BackToolbarItem;
            }

            // The emptiness test comes first, so ContainsKey is only reached for an id that passes
            // it.
            if (toolbarItemId.IsNullOrEmpty() || !_toolbarOptionsNames.ContainsKey(toolbarItemId))
            {
                // Returns an empty string rather than null, so the IsNullOrEmpty check in
                // ToolbarItemAsync treats it as missing.
                return "";
            }

            // ReSharper disable once PossibleNullReferenceException
            return _toolbarOptionsNames[toolbarItemId];
        }

        /// <summary>
        /// Entered in the Menu Options in all ViewModels but HostViewModel and MainServicesViewModel
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        public async Task MenuOptionsEnteredAsync(ViewModel viewModel)
        {
            // This ViewModels are apart of the Main ViewModels structure and are not considered
            if (viewModel is HostViewModel || viewModel is MainServicesViewModel)
            {
                // HostViewModel and MainServicesViewModel log nothing. Any other view model logs
                // the MenuOptions screen, and so does null, since it matches neither type test.
                return;
            }

            // Only the fixed name MenuOptions is logged, so which view model opened the menu is
            // not recorded.
            await LoggingManager.Instance.ActivityLogScreenEnteredAsync(MenuOptions);
        }

        /// <summary>
        /// Cancelled in the Menu Options in all ViewModels but HostViewModel
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        public async Task MenuOptionsClosedAsync(ViewModel viewModel)
        {
            // This ViewModels are apart of the Main ViewModels structure and are not considered
            if (viewModel is HostViewModel || viewModel is MainServicesViewModel)
            {
                // Uses the same exclusions as MenuOptionsEnteredAsync, so enter and cancel events
                // for the menu are filtered alike.
                return;
            }

            // Logs a cancel of the MenuOptions screen under the same fixed name used on entry.
            await LoggingManager.Instance.ActivityLogScreenCancelledAsync(MenuOptions);
        }

        /// <summary>
        /// Entered in the SearchServiceDialog filter
        /// </summary>
        /// <returns></returns>
        public Task SearchServicesEnteredAsync()
        {
            // Returns the logger's task directly without awaiting it, and because the dialog name
            // is a constant there is no lookup or empty check.
            return LoggingManager.Instance.ActivityLogScreenEnteredAsync(SearchServicesDialog);
        }

        /// <summary>
        /// Entered in the Show Services Fields dialog
        /// </summary>
        /// <returns></returns>
        public Task ServicesFieldsEnteredAsync()
        {
            // Follows the same pattern as SearchServicesEnteredAsync, but with the
            // ShowServicesFieldsDialog name.
            return LoggingManager.Instance.ActivityLogScreenEnteredAsync(ShowServicesFieldsDialog);
        }

        /// <summary>
        /// Entered in the Search Vehicle streetview
        /// </summary>
        /// <returns></returns>
        public Task SearchVehiclesEnteredAsync()
        {
            // Follows the same pattern again, logging VehiclesSearchDialog.
            return LoggingManager.Instance.ActivityLogScreenEnteredAsync(VehiclesSearchDialog);
        }

        /// <summary>
        /// Triggers when a ViewModel screen is entered
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="hint">hint passed in the View navigation</param>
        /// <returns></returns>
        public async Task ScreenEnteredAsync(ViewModel viewModel, string hint = null)
        {
            // An empty name means null or a HostViewModel, and those are not logged. Every other
            // view model logs, under its mapped name or its raw type name.
            var screenName = GetScreenName(viewModel, hint);

            if (screenName != string.Empty)
            {
                // The enter event carries only the screen name: the hint affects which name is
                // chosen but is not logged separately.
                await LoggingManager.Instance.ActivityLogScreenEnteredAsync(screenName);
            }
        }

        /// <summary>
        /// Triggers when a ViewModel screen is going to be closed
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="hint">hint passed in the View navigation</param>
        /// <returns></returns>
        public async Task ScreenCancelledAsync(ViewModel viewModel, string hint = null)
        {
            // Starts from the given view model and replaces it only when it is a host with a
            // non-null HostedViewModel. A host with nothing hosted stays as the host, so
            // GetScreenName returns empty and nothing is logged. The hint is applied to the hosted
            // view model's type name.
            var usedViewModel = viewModel;

            // When it's going to be closed the HostViewModel there is the last HostedViewModel
            if (viewModel is HostViewModel hostViewModel && hostViewModel.HostedViewModel != null)
            {
                // ReSharper disable once PossibleNullReferenceException
                usedViewModel = hostViewModel.HostedViewModel;
            }

            // Uses the substituted view model, so closing a host that shows AboutViewModel logs a
            // cancel of "About".
            var screenName = GetScreenName(usedViewModel, hint);

            if (screenName != string.Empty)
            {
                await LoggingManager.Instance.ActivityLogScreenCancelledAsync(screenName);
            }
        }

        /// <summary>
        /// View switched
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="viewId">Enumerated identificator of the View</param>
        /// <param name="hint">hint passed in the View navigation</param>
        /// <returns></returns>
        public async Task ViewSwitchedAsync(ViewModel viewModel, string viewId, string hint = null)
        {
            // The screen and view names are resolved independently and both must be non-empty, so
            // a null or host view model, or a null or empty viewId, logs nothing.
            var screenName = GetScreenName(viewModel, hint);
            var viewName = GetViewName(viewId, hint);

            if (!screenName.IsNullOrEmpty() && !viewName.IsNullOrEmpty())
            {
                // Logged as "Screen.View": RoutesViewModel with viewId "Departure" gives
                // "VehiclesLists.VehiclesExitView", and an unmapped viewId "Foo" gives
                // "VehiclesLists.Foo".
                await LoggingManager.Instance.ActivityLogViewSwitchedAsync($"{screenName}.{viewName}");
            }
        }

        /// <summary>
        /// A Toolbar item is used
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="toolbarItemId">Enumerated identificator of the ToolbarItem</param>
        /// <param name="viewId">Enumerated identificator of the View</param>
        /// <param name="hint">hint passed in the View navigation</param>
        /// <returns></returns>
        public async Task ToolbarItemAsync(ViewModel viewModel, string toolbarItemId, string viewId = null,
                                           string hint = null)
        {
            // For a HostViewModel this is empty, so a host's toolbar items are logged only when
            // the menu-option check below replaces it.
            var screenName = GetScreenName(viewModel, hint);

            if (CheckIsMenuOption(viewModel, toolbarItemId))
            {
                // For example, a host with IsMenuOptionsVisible set to true and the id
                // "MENUITEMID_LOGOFF" logs screen "MenuOptions" with option "Logout".
                screenName = MenuOptions;
            }

            // The view name may be empty here, and unlike in ViewSwitchedAsync, an empty view name
            // does not block logging but is passed on as it is.
            var viewName = GetViewName(viewId, hint);
            // Resolved even when screenName is empty, since all three names are computed before
            // the single check below.
            var optionName = GetOptionName(toolbarItemId);

            // Only the screen and option names are required, so an unknown toolbar id yields an
            // empty option and nothing is logged.
            if (!screenName.IsNullOrEmpty() && !optionName.IsNullOrEmpty())
            {
                // Sends screen, view and option as separate arguments rather than the single
                // joined string that ViewSwitchedAsync uses.
                await LoggingManager.Instance.ActivityLogToolbarItemAsync(screenName, viewName, optionName);
            }
        }

        /// <summary>
        /// A barcode is read
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public Task BarcodeReadAsync(string barcode)
        {
            // The barcode text is passed through with no mapping and no empty check.
            return LoggingManager.Instance.ActivityLogBarcodeReadAsync(barcode);
        }

        /// <summary>
        /// Check if toolbar item entered is a menu option. When the HostViewModel is shown and the
        /// Toolbar items are the menu options
        /// </summary>
        private bool CheckIsMenuOption(ViewModel viewModel, string toolbarItemId)
        {
            // The as cast yields null both for a null argument and for any non-host view model,
            // and either case returns false.
            var viewModelAsHost = viewModel as HostViewModel;

            if (viewModelAsHost == null || !viewModelAsHost.IsMenuOptionsVisible)
            {
                return false;
            }

            // Only these three ids count. While the menu is visible, any other item keeps the
            // host's empty screen name and is not logged. The ids are matched exactly, and each
            // also needs an entry in _toolbarOptionsNames to produce a log.
            return new[]
                   {
                       "MENUITEMID_CONFIGURATION",
                       "MENUITEMID_LOGOFF",
                       "MENUITEMID_FORCESYNC"
                   }.Contains(toolbarItemId);
        }

        #endregion
    }
}
