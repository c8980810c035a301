/*
 * Drives the screen that shows one page per selected service, in online or offline execution mode.
 * Prepare stores the navigation parameters. Initialize then loads reference state data once, asks
 * the presentation to build the ServicesDetailPresentation list and wraps each entry in a page
 * view model. Barcode reads, context menu options and back navigation all act on that list
 * together with CurrentPageIndex. The contextual menu is rebuilt from computed flags such as
 * CanAdvance and the All… validation properties. In online mode an execution is started only when
 * photos or advancing need it, and cancelling behaves differently by mode and by whether the
 * screen was reached from the main screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Details;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Details;
using PresentationOptions = PelviDor.Mobile.Presentation.Logic.Common.Constants;

namespace PelviDor.Mobile.Application.ViewModels
{
	public partial class ServicesDetailViewModel : PelviDorViewModel, IMvxViewModel<ServicesDetailParameters>, IExecutionViewModel
	{
		#region Members

		/// <summary>
		/// Returns the ServiceDetails entry of PresentationContainer. TypedPresentation casts it
		/// with as, so TypedPresentation is null if that entry is of another type.
		/// </summary>
		protected override PresentationBase Presentation
		{
			get { return PresentationContainer.ServiceDetails; }
		}
		protected ServiceDetailsPresentation TypedPresentation
		{
			get { return Presentation as ServiceDetailsPresentation; }
		}
		/// <summary>
		/// Set after an incident's changes are accepted, and consumed once by ShouldRefreshList.
		/// </summary>
		protected bool RefreshList { get; set; }
		public ExecutionModeEnum ExecutionMode { get; private set; }
		public string LastSelectedServiceId { get; private set; }

		/// <summary>
		/// Built in Initialize and then shared with every presentation call.
		/// UpdateServicesDetailList rebuilds ServicesDetail with one page view model per entry, in
		/// the same order, and CurrentPageIndex is used as a position in both lists.
		/// </summary>
		public List<IDetailsPresentation> ServicesDetailPresentation { get; private set; }

		#region Properties

		/// <summary>
		/// Change notification is raised only when a different collection instance is assigned.
		/// In-place Add and RemoveAt rely on the ObservableCollection's own notifications.
		/// </summary>
		public ObservableCollection<ServiceDetailViewModel> ServicesDetail
		{
			get { return _servicesDetail; }
			private set
			{
				if (_servicesDetail != value)
				{
					_servicesDetail = value;
					RaisePropertyChanged(() => ServicesDetail);
				}
			}
		}
		public int CurrentPageIndex
		{
			get { return _currentPageIndex; }
			set
			{
				if (_currentPageIndex != value)
				{
					_currentPageIndex = value;
					RaisePropertyChanged(() => CurrentPageIndex);
				}
			}
		}
		/// <summary>
		/// Each new value also reports a page switch to analytics. That call is not awaited, so the
		/// setter returns before the report finishes.
		/// </summary>
		public ServiceDetailViewModel CurrentDetail
		{
			get { return _currentDetail; }
			set
			{
				if (_currentDetail != value)
				{
					_currentDetail = value;
					RaisePropertyChanged(() => CurrentDetail);
					_LogPageChangeAsync();
				}
			}
		}

		/// <summary>
		/// Returns the Number of the current page's service. It returns empty when the list is
		/// missing, when the index is out of range, or when an online page has no service yet. Any
		/// exception, such as an offline page whose Service is null, is logged with which of detail
		/// and parentService was still null, and also yields empty. Callers compare this key with
		/// each entry's ServiceNumber.
		/// </summary>
		private string CurrentServiceDetailKey
		{
			get
			{
				IDetailsPresentation detail = null;
				ServiceEntity parentService = null;
				try
				{
					if (ServicesDetailPresentation != null && CurrentPageIndex >= 0 && ServicesDetailPresentation.Count > CurrentPageIndex)
					{
						detail = ServicesDetailPresentation.ElementAt(CurrentPageIndex);

						if (IsOnline && detail.Service is null)
						{
							return string.Empty;
						}

						parentService = detail.Service;

						return parentService.Number;
					}
					return string.Empty;
				}
				catch (Exception ex)
				{
					LoggingManager.Instance.ErrorAsync(ex, String.Format("{0}.{1}: {2} null ({3}); {4} null ({5})", nameof(ServicesDetailViewModel), nameof(CurrentServiceDetailKey), "detail", detail == null, "parentService", parentService == null));
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Decided from the first entry only, so the whole list is treated as non-documented or
		/// not.
		/// </summary>
		protected bool HandlingNonDocumentedServices
		{
			get
			{
				return ServicesDetailPresentation.SafeFirstOrDefault().IsNonDocumented;
			}
		}

		/// <summary>
		/// The checks run in a fixed order of precedence. Non-documented wins over online, and
		/// online wins over the volume check. For non-documented lists every page must be selected,
		/// and a page without Details counts as selected. Any exception is logged and yields false,
		/// which keeps Advance disabled.
		/// </summary>
		protected bool CanAdvance
		{
			get
			{
				try
				{
					if (HandlingNonDocumentedServices)
					{
						return ServicesDetail.All(vm => vm.Details?.IsSelected ?? true);
					}
					if (IsOnline)
					{
						return CanFinalizeOnlineServices();
					}
					if (!HasVolumeManagement)
					{
						return true;
					}
					return ServicesDetailPresentation.All(s => s.HasPickedVolumes());
				}
				catch (Exception ex)
				{
					LoggingManager.Instance.ErrorAsync(ex, "ServicesDetailViewModel.CanAdvance_get");
				}
				return false;
			}
		}

		/// <summary>
		/// Set in Initialize from the first service only. It is true only for
		/// VolumesManagementEnum.Active; with no first service the comparison with null gives
		/// false.
		/// </summary>
		protected bool HasVolumeManagement { get; private set; }

		public bool IsOnline
		{
			get
			{
				return ExecutionMode == ExecutionModeEnum.Online;
			}
		}
		
		/// <summary>
		/// Set in Initialize when the current BarcodeReadType differs from the requested
		/// InitBarcodeReadType. OnViewShownAsync consumes it once.
		/// </summary>
		private bool MustToggleBarcodeTypeReadOnViewShown { get; set; }

		/// <summary>
		/// The Init values are kept so SaveStateToBundle can write them and ReloadFromBundle can
		/// restore them. InitJsonServicesId holds a JSON object of string keys and values that
		/// offline Initialize deserializes.
		/// </summary>
		protected string InitJsonServicesId { get; private set; }
		public ServicePickTypeEnum InitServicePickType { get; private set; }
		public BarcodeReadTypeEnum InitBarcodeReadType { get; private set; }

		public string BarcodeLabel => TextSource.GetText(ServiceDetailResources.Label_Item_ServiceDetails_BarcodeLabel);
		/// <summary>
		/// Every change revalidates, so BarcodeValid and BarcodeErrorMessage always follow the
		/// typed text.
		/// </summary>
		public string BarcodeNumber
		{
			get { return _barcodeNumber; }
			set
			{
				if (_barcodeNumber != value)
				{
					_barcodeNumber = value;
					RaisePropertyChanged(() => BarcodeNumber);
					ValidateBarcode();
				}
			}
		}
		public bool BarcodeValid
		{
			get { return _barcodeValid; }
			set
			{
				if (_barcodeValid != value)
				{
					_barcodeValid = value;
					RaisePropertyChanged(() => BarcodeValid);
				}
			}
		}
		/// <summary>
		/// Unlike the other setters, this one raises a change even when the value is unchanged.
		/// </summary>
		public string BarcodeErrorMessage
		{
			get { return _barcodeErrorMessage; }
			set
			{
				_barcodeErrorMessage = value;
				RaisePropertyChanged(() => BarcodeErrorMessage);
			}
		}

		protected IEnumerable<Business.Entities.Sync.Anomalies.States> AllStates { get; private set; }
		protected IEnumerable<Business.Entities.Sync.Anomalies.StateParameters> AllStateParameters { get; private set; }
		protected IEnumerable<PointCorner> AllPointCorners { get; private set; }
		protected IEnumerable<PointCornerState> AllPointCornerStates { get; private set; }

		#region Services

		/// <summary>
		/// Each of these service properties resolves its interface from the IoC container on every
		/// access.
		/// </summary>
		protected Libraries.Interfaces.Anomalies.IStatesList StatesService
		{
			get { return Mvx.IoCProvider.Resolve<Libraries.Interfaces.Anomalies.IStatesList>(); }
		}

		protected Libraries.Interfaces.Anomalies.IStateParametersList StateParametersService
		{
			get { return Mvx.IoCProvider.Resolve<Libraries.Interfaces.Anomalies.IStateParametersList>(); }
		}
		protected Libraries.Interfaces.Operation.Reference.IPointCornersList PointCornersService
		{
			get { return Mvx.IoCProvider.Resolve<Libraries.Interfaces.Operation.Reference.IPointCornersList>(); }
		}

		protected Libraries.Interfaces.Operation.Reference.IPointCornerStatesList PointCornerStatesService
		{
			get { return Mvx.IoCProvider.Resolve<Libraries.Interfaces.Operation.Reference.IPointCornerStatesList>(); }
		}

		#endregion

		#endregion

		#region Commands

		public ICommand AcceptBarcodeCommand { get { return _acceptBarcodeCommand; } }

		/// <summary>
		/// Prepare overwrites this value. It decides whether cancelling goes through
		/// CancelCurrentExecutionAsync and analytics or only closes this context.
		/// </summary>
		private bool _navigateFromMain = true;

		#endregion

		#region Private members

		/// <summary>
		/// Prepare resets it, so each new navigation reloads, while repeated Initialize calls for
		/// the same preparation return early.
		/// </summary>
		private bool _isInitialized;

		/// <summary>
		/// When set, Initialize shows the entry message and cancelling asks the exit message as a
		/// yes/no question instead of the normal confirmation.
		/// </summary>
		private bool _anomalyKeepSelectedServices;
		private string _anomalyKeepSelectedServicesEntryMessage = "";
		private string _anomalyKeepSelectedServicesExitMessage = "";

		private int _currentPageIndex;
		private ServiceDetailViewModel _currentDetail;
		private ObservableCollection<ServiceDetailViewModel> _servicesDetail = new ObservableCollection<ServiceDetailViewModel>();

		private string _barcodeNumber;
		private bool _barcodeValid;
		private string _barcodeErrorMessage;

		private readonly ICommand _acceptBarcodeCommand;

		#endregion

		#endregion
		#region Lifecycle

		public ServicesDetailViewModel(Core.Services.IServicesFacade servicesFacade)
			: base(servicesFacade)
		{
			// commands
			_acceptBarcodeCommand = new MvxCommand(OnAcceptBarcode);
		}
		/// <summary>
		/// Only copies the parameters into fields; all loading waits for Initialize.
		/// </summary>
		public void Prepare(ServicesDetailParameters parameter)
		{
			//Reset flag
			_isInitialized = false;

			Mode = parameter.Mode;
			ExecutionMode = parameter.ExecutionMode;
			LastSelectedServiceId = parameter.LastSelectedServiceId;

			InitJsonServicesId = parameter.JsonServicesId;
			InitServicePickType = parameter.ServicePickType;
			InitBarcodeReadType = parameter.BarcodeReadType;

			_navigateFromMain = parameter.NavigateFromMain;
			_anomalyKeepSelectedServices = parameter.AnomalyKeepSelectedServices;
			_anomalyKeepSelectedServicesEntryMessage = parameter.AnomalyKeepSelectedServicesEntryMessage;
			_anomalyKeepSelectedServicesExitMessage = parameter.AnomalyKeepSelectedServicesExitMessage;
		}

		/// <summary>
		/// The base initialization runs before the guard. The reference data is loaded first
		/// because both initialize paths, UpdateServicesDetailList and later barcode processing
		/// pass it on.
		/// </summary>
		public override async Task Initialize()
		{
			await base.Initialize();
			if (_isInitialized)
			{
				return;
			}
			_isInitialized = true;

			// Initial load
			await DoWorkAsync(async () =>
			{
				// Get reference data
				AllStates = await StatesService.GetStatesAsync();
				AllStateParameters = await StateParametersService.GetStateParametersAsync();
				AllPointCorners = await PointCornersService.GetPointCornersAsync();
				AllPointCornerStates = await PointCornerStatesService.GetAllPointCornerStatesAsync();
				if (_anomalyKeepSelectedServices)
				{
					await NotificationManager.PublishInfoNotificationAsync(_anomalyKeepSelectedServicesEntryMessage);
				}

				// Example: a current Normal read type and a requested Continuous one give true, so
				// the first showing of the view toggles the mode.
				MustToggleBarcodeTypeReadOnViewShown = BarcodeReadType == InitBarcodeReadType ? false : true;

				// Do initialize
				if (ExecutionMode == ExecutionModeEnum.Online)
				{
					// The result is cast directly, so any other runtime type than
					// List<IDetailsPresentation> throws InvalidCastException.
					var onlinePresentation = await TypedPresentation.InitializeOnlineAsync();
					ServicesDetailPresentation = (List<IDetailsPresentation>)onlinePresentation;
				}
				else
				{
					// A null or empty InitJsonServicesId passes a null dictionary. A reloaded
					// execution forces Reload mode whatever Mode says.
					Dictionary<string, string> jsonServicesDict = InitJsonServicesId.IsNullOrEmpty() ? null : JsonConverter.DeserializeObject<Dictionary<string, string>>(InitJsonServicesId);
					var initMode = ExecutionWasReloaded ? InitializeModeEnum.Reload : Mode;
					var offlinePresentation = await TypedPresentation.InitializeAsync(jsonServicesDict, InitServicePickType, ExecutionMode, LastSelectedServiceId, initMode, InitBarcodeReadType, AllStates, AllStateParameters, AllPointCorners, AllPointCornerStates);
					ServicesDetailPresentation = (List<IDetailsPresentation>)offlinePresentation;
				}
				var firstService = ServicesDetailPresentation.SafeFirstOrDefault()?.Service;
				var volumesManagement = firstService is null ? (VolumesManagementEnum?)null : await firstService.GetVolumesManagement();
				HasVolumeManagement = volumesManagement == VolumesManagementEnum.Active;

				// The index is reset before the pages are rebuilt, so the first page is shown.
				CurrentPageIndex = 0;
				await UpdateServicesDetailList();
			}, TextSource.GetText(Resources.Message_Busy_Loading), false);
		}
		/// <summary>
		/// Enums are saved by name and null strings as empty. The keys must match those read back
		/// in ReloadFromBundle.
		/// </summary>
		protected override void SaveStateToBundle(IMvxBundle bundle)
		{
			bundle.Data.Add("Mode", Mode.ToString());
			bundle.Data.Add("ExecutionMode", ExecutionMode.ToString());
			bundle.Data.Add("LastSelectedServiceId", LastSelectedServiceId ?? "");

			bundle.Data.Add("InitJsonServicesId", InitJsonServicesId ?? "");
			bundle.Data.Add("InitServicePickType", InitServicePickType.ToString());
			bundle.Data.Add("InitBarcodeReadType", InitBarcodeReadType.ToString());

			base.SaveStateToBundle(bundle);
		}
		/// <summary>
		/// A missing key falls back to First, Normal, an empty string, PendingPickup or Normal.
		/// _navigateFromMain and the anomaly fields are not saved, so after a reload they keep
		/// their initial values.
		/// </summary>
		protected override void ReloadFromBundle(IMvxBundle state)
		{
			base.ReloadFromBundle(state);
			Mode = state.GetValue("Mode", InitializeModeEnum.First, (value) => value.Parse2Enum<InitializeModeEnum>());
			ExecutionMode = state.GetValue("ExecutionMode", ExecutionModeEnum.Normal, (value) => value.Parse2Enum<ExecutionModeEnum>());
			LastSelectedServiceId = state.GetValue("LastSelectedServiceId", "");

			InitJsonServicesId = state.GetValue("InitJsonServicesId", "");
			InitServicePickType = state.GetValue("InitServicePickType", ServicePickTypeEnum.PendingPickup, (value) => value.Parse2Enum<ServicePickTypeEnum>());
			InitBarcodeReadType = state.GetValue("InitBarcodeReadType", BarcodeReadTypeEnum.Normal, (value) => value.Parse2Enum<BarcodeReadTypeEnum>());
		}
		/// <summary>
		/// The toggle happens once. If the result is Continuous and the barcode command can run,
		/// scanning starts at once. The flag is cleared so later showings do not toggle again, and
		/// the base handler runs last.
		/// </summary>
		protected override async Task OnViewShownAsync()
		{
            if (MustToggleBarcodeTypeReadOnViewShown)
            {
                await ToggleBarcodeReadTypeAsync();
                if(BarcodeReadType == BarcodeReadTypeEnum.Continuous && BarcodeCommand.CanExecute())
                {
	                BarcodeCommand.Execute(null);
                }
                
	            MustToggleBarcodeTypeReadOnViewShown = false;
            }

            await base.OnViewShownAsync();
		}

		#endregion

		#region Methods

		/// <summary>
		/// With forceBackground true, the rebuild runs inside DoWorkAsync under the loading
		/// message; otherwise it runs directly.
		/// </summary>
		public Task UpdateServicesDetailList(bool forceBackground)
		{
			return forceBackground
			    ? DoWorkAsync(UpdateServicesDetailList, TextSource.GetText(Resources.Message_Busy_Loading))
			    : UpdateServicesDetailList();
		}

		/// <summary>
		/// The presentation updates the entries in place first. A new collection is then built and
		/// assigned on the main thread, so bindings see one whole replacement. The context menu is
		/// refreshed even when the list is null.
		/// </summary>
		private async Task UpdateServicesDetailList()
		{
			if (ServicesDetailPresentation != null)
			{
				await TypedPresentation.UpdateAsync(ServicesDetailPresentation, ExecutionMode, AllPointCorners, AllStates);

				var restoredServices = ServicesDetailPresentation.Select((s) => new ServiceDetailViewModel(this, s));
				var obsDetails = new ObservableCollection<ServiceDetailViewModel>(restoredServices);

				InvokeOnMainThread(() =>
				{
					ServicesDetail = obsDetails;
					RaisePropertyChanged("ServiceDetail");
				});
			}

			await UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.ViewContextMenuOnly);
		}
		
		protected override IList<IOption> CreateProvidedContextCommands()
		{
			IList<IOption> allowedCommands = base.CreateProvidedContextCommands();

			allowedCommands.Add(OPTION_BARCODEREADTYPE);
			allowedCommands.Add(new OptionExtended(PresentationOptions.OPTIONBASE_ADDINCIDENT, TextSource.GetText(PresentationOptions.OPTIONBASE_ADDINCIDENT.ResourceKey), ProcessOptionCommand));
			allowedCommands.Add(OPTION_ADDPHOTOS);
			allowedCommands.Add(new OptionExtended(PresentationOptions.OPTIONBASE_REMOVESERVICE, TextSource.GetText(PresentationOptions.OPTIONBASE_REMOVESERVICE.ResourceKey), ProcessOptionCommand));
			allowedCommands.Add(new OptionExtended(PresentationOptions.OPTIONBASE_VIEWSERVICESLIST, TextSource.GetText(PresentationOptions.OPTIONBASE_VIEWSERVICESLIST.ResourceKey), ProcessOptionCommand));
			allowedCommands.Add(new OptionExtended(PresentationOptions.OPTIONBASE_REVIEWINPLATFORM, TextSource.GetText(PresentationOptions.OPTIONBASE_REVIEWINPLATFORM.ResourceKey), ProcessOptionCommand));
			allowedCommands.Add(new OptionExtended(PresentationOptions.OPTIONBASE_WITHOLDINPLATFORM, TextSource.GetText(PresentationOptions.OPTIONBASE_WITHOLDINPLATFORM.ResourceKey), ProcessOptionCommand));
			allowedCommands.Add(new OptionExtended(PresentationOptions.OPTIONBASE_REOPENDELIVERIES, TextSource.GetText(PresentationOptions.OPTIONBASE_REOPENDELIVERIES.ResourceKey), ProcessOptionCommand));
			// The object initializer runs after the constructor, so SetVisibleOnMenuHidden ends
			// false and the option starts inactive until UpdateAvailableContextCommands enables
			// it.
			var refreshOption = new OptionExtended(PresentationOptions.OPTIONBASE_REFRESH, TextSource.GetText(PresentationOptions.OPTIONBASE_REFRESH.ResourceKey), ProcessOptionCommand, setVisibleOnMenuHidden: true)	{IsActive = false, SetVisibleOnMenuHidden = false};
			allowedCommands.Add(refreshOption);
			AddBarcodeMenuOption(allowedCommands);
			allowedCommands.Add(OPTION_ADVANCE);

			return allowedCommands;
		}
		public override void UpdateAvailableContextCommands()
		{
			base.UpdateAvailableContextCommands();

			// This runs in DoWorkAsync without being awaited, and it changes nothing while the
			// list is null or empty. Every option below requires the menu options panel to be
			// hidden.
			DoWorkAsync(async () =>
			{
				if (ServicesDetailPresentation.IsNullOrEmpty())
				{
					return;
				}

				AvailableContextCommands.SafeUpdateOption(MENUITEMID_BARCODEREADTYPE, o => o.IsActive = !IsMenuOptionsVisible && AllowPaymentDataChange);
				AvailableContextCommands.SafeUpdateOption(MENUITEMID_BARCODEREADTYPE, o => o.Text = BarcodeReadType == BarcodeReadTypeEnum.Continuous
					                                                                                   ? TextSource.GetText(Resources.Common_NormalRead)
					                                                                                   : TextSource.GetText(Resources.Common_ContinuousRead));

				// Incidents are never allowed online. Offline, they need a current key and an
				// entry with that ServiceNumber that allows incidents.
				await AvailableContextCommands.SafeUpdateOptionAsync(MENUITEMID_ADDINCIDENT, async o =>
				{
					bool serviceAllowsIncidents = false;
					if (!CurrentServiceDetailKey.IsNullOrEmpty())
					{
						serviceAllowsIncidents = await ServicesDetailPresentation.FirstOrDefault(s => s.ServiceNumber == CurrentServiceDetailKey).AllowsIncidentsAsync();
					}

					o.IsActive = !IsOnline && !IsMenuOptionsVisible && serviceAllowsIncidents && AllowPaymentDataChange;
				});

				// Photos are allowed offline whenever the panel is hidden. Online, they are
				// allowed only when CanFinalizeOnlineServices holds.
				AvailableContextCommands.SafeUpdateOption(MENUITEMID_ADDPHOTOS, o => o.IsActive = !IsMenuOptionsVisible && (!IsOnline || CanFinalizeOnlineServices()));

				// Removal needs more than one entry, so the last remaining page cannot be removed.
				AvailableContextCommands.SafeUpdateOption(MENUITEMID_REMOVESERVICE, o => o.IsActive = !IsMenuOptionsVisible && ServicesDetailPresentation.Count > 1 && AllowPaymentDataChange);

				var currentServicePresentation = ServicesDetailPresentation.FirstOrDefault(s => s.ServiceNumber == CurrentServiceDetailKey);
				// With no matching entry the type is null, and the option text falls back to the
				// pickings list wording.
				ServiceTypeEnum? serviceType = currentServicePresentation?.Service?.ServiceType;

				AvailableContextCommands.SafeUpdateOption(MENUITEMID_VIEWSERVICESLIST, o => o.IsActive = !IsMenuOptionsVisible && !IsOnline && AllowPaymentDataChange);
				AvailableContextCommands.SafeUpdateOption(MENUITEMID_VIEWSERVICESLIST, o => o.Text = serviceType == ServiceTypeEnum.Delivery ? TextSource.GetText(Resources.ServiceDetailsView_MsgBox_ViewDeliveriesList) : TextSource.GetText(Resources.ServiceDetailsView_MsgBox_ViewPickingsList));

				// The profile parameters are loaded once and shared by three checks. Review and
				// withhold need online mode with all services pending. Reopening needs online mode
				// with all services being finalized deliveries.
				var profileParameters = await ProfileParametersFactory.LoadAndGetInstanceAsync();
				await AvailableContextCommands.SafeUpdateOptionAsync(MENUITEMID_REVIEWINPLATFORM, async o => o.IsActive = !IsMenuOptionsVisible && IsOnline && AllServicesArePending && await profileParameters.GetParamValueAsync(ProfileParameterEnum.Param_ChangePickup));
				await AvailableContextCommands.SafeUpdateOptionAsync(MENUITEMID_WITHOLDINPLATFORM, async o => o.IsActive = !IsMenuOptionsVisible && IsOnline && AllServicesArePending && await profileParameters.GetParamValueAsync(ProfileParameterEnum.Param_ChangeWithdrawal));
				await AvailableContextCommands.SafeUpdateOptionAsync(MENUITEMID_REOPENDELIVERIES, async o => o.IsActive = !IsMenuOptionsVisible && IsOnline && AllSevicesAreDeliveries && AllServicesAreFinalized && await profileParameters.GetParamValueAsync(ProfileParameterEnum.Param_ReopenDeliveries));

				AvailableContextCommands.SafeUpdateOption(MENUITEMID_BARCODE, o => o.IsActive = !IsMenuOptionsVisible && AllowPaymentDataChange);
				AvailableContextCommands.SafeUpdateOption(MENUITEMID_ADVANCE, o => o.IsActive = !IsMenuOptionsVisible && CanAdvance);
				// Refresh is active only online and not while the list is the single empty page.
				bool refreshIsActive = !IsMenuOptionsVisible && IsOnline && !HasEmptyDetails;
				AvailableContextCommands.SafeUpdateOption(MENUITEMID_REFRESH, o => o.IsActive = refreshIsActive);

			}, TextSource.GetText(Resources.Message_Busy_Loading), true);
		}

		/// <summary>
		/// Each handled option returns true; unknown ids go to the base handler.
		/// </summary>
		public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
		{
			switch (selectedOptionId)
			{
				case MENUITEMID_REMOVESERVICE:
					try
					{
						// The index is taken before RemoveAsync runs. The page is removed from the
						// UI list at that position, and the new current page is the position of
						// the id that RemoveAsync returns. Errors are logged, and the option still
						// counts as handled.
						int serviceToRemoveIndex = ServicesDetailPresentation.IndexOf(CurrentServiceDetailKey);

						string resultId = await TypedPresentation.RemoveAsync(CurrentServiceDetailKey, ServicesDetailPresentation, ExecutionMode);

						InvokeOnMainThread(() =>
						{
							ServicesDetail.RemoveAt(serviceToRemoveIndex);
							CurrentPageIndex = ServicesDetailPresentation.IndexOf(resultId);
						});
					}
					catch (Exception ex)
					{
						await LoggingManager.Instance.ErrorAsync(ex, "ServiceDetailsPresentation.ProcessContextOption(1)");
					}
					return true;
				case MENUITEMID_ENVELOPE:
					return true;				
				case MENUITEMID_ADDINCIDENT:
					// Pending changes are accepted before leaving, and RefreshList asks for a
					// rebuild on return. Example: pages with 2 and 3 volumes give CountVolumes 5,
					// and services A and B give ServicesNumbers "A|B".
					await TypedPresentation.AcceptChangesAsync(CurrentServiceDetailKey, ServicesDetailPresentation);
					RefreshList = true;

					//Count volumes of all services
					int countVolumes = 0;
					foreach (ServiceDetailViewModel subServiceVolume in ServicesDetail)
					{
						countVolumes += subServiceVolume.Details.Service.NumberOfVolumes;
					}

					//List services numbers
					List<string> listSubServices = ServicesDetail.Select(a => a.Details.ServiceNumber).ToList();

					bool isDelivery = CurrentDetail.Details.Service.IsDeliveryType();

					// navigate to NonDelivered
					await this.NavigateAsync<AnomalySelectionViewModel, AssignAnomalyParameters>(new AssignAnomalyParameters
					{
						IsDelivery = isDelivery,
						ServicesNumbers = string.Join("|", listSubServices),
						ServiceNumber = CurrentDetail.Details.ServiceNumber,
						CountVolumes = countVolumes
					});

					return true;
				case MENUITEMID_VIEWSERVICESLIST:
					// Builds a map from number to barcode, serializes it off the UI thread before
					// the cancel runs, and passes it to the main screen as JsonServicesIds.
					string jsonSelectedServices = await Task.Run(() => JsonConverter.SerializeObject(ServicesDetailPresentation.ToDictionary(
																						servKey => servKey.ServiceNumber,
																						servValue => servValue.ServiceBarcode)));
					await TypedPresentation.TryCancelWithoutConfirmationAsync(true, ServicesDetailPresentation, ExecutionMode);
					await this.NavigateAsync<MainViewModel, MainParameters>(
                        new MainParameters
                        {
	                        NavigationParameters = new MainViewModelNavigationParameters()
							{
								Mode = this.Mode,
								JsonServicesIds = jsonSelectedServices,
								LastSelectedServiceId = this.LastSelectedServiceId
                            }
                        }
					);
					return true;
				case MENUITEMID_ADDPHOTOS:
					// In online mode an execution must exist before photos are taken, so it is
					// started here if needed.
					await EnsureExecutionIsStartedForOnlineModeAsync(ServicesDetailPresentation, ExecutionMode);
					await this.NavigateAsync<PhotoFreeCaptureViewModel, PhotoFreeCaptureParameters>(
						new PhotoFreeCaptureParameters
						{
							Mode = Mode
						});
					return true;
				case MENUITEMID_BARCODEREADTYPE:
					await ToggleBarcodeReadTypeAsync();
					return true;
				case MENUITEMID_REVIEWINPLATFORM:
					// These assignment navigations are not awaited by this method.
					GotoAssignmentWithBarcodes(ServiceAssignmentTypeEnum.Review);
					return true;
				case MENUITEMID_WITHOLDINPLATFORM:
					GotoAssignmentWithBarcodes(ServiceAssignmentTypeEnum.Find);
					return true;
				case "11":
					return true;
				case MENUITEMID_REOPENDELIVERIES:
					GotoAssignmentWithBarcodes(ServiceAssignmentTypeEnum.Reopen);
					return true;
				case MENUITEMID_ADVANCE:
					// The execution is ensured before submitting, so online services are
					// registered first.
					await EnsureExecutionIsStartedForOnlineModeAsync(ServicesDetailPresentation, ExecutionMode);
					await TrySubmitAsync(TypedPresentation.Context, () => TypedPresentation.TrySubmitAsync(ServicesDetailPresentation, ExecutionMode));
					return true;
				case MENUITEMID_BARCODE:
					BarcodeToggleCommand.Execute();
					return true;
				case MENUITEMID_REFRESH:
					// Re-reads the current page's barcode with that page's own pick type, through
					// the same path as a scan. ElementAt throws if the index is out of range.
					var currentPage = ServicesDetailPresentation.ElementAt(CurrentPageIndex);
					await AddBarcodeAsync(currentPage.ServiceBarcode, SymbologyEnum.OTHER, currentPage.PickType);
					return true;
				default:
					return await base.ProcessOptionAsync(selectedOptionId);
			}
		}
		/// <summary>
		/// CheckPendingServicesGoBack shows the error and stays on this screen. GotoPreCheckList
		/// opens the pre-check list. Any other result goes to valorization.
		/// </summary>
		protected override async Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
		{
			await base.OnSubmitResultAsync(submitMessage);

			// This case shows the error and stays on this screen without navigating.
			if (submitMessage.Result == SubmitResultEnum.CheckPendingServicesGoBack)
			{
				await this.PublishErrorNotificationAsync((submitMessage.Message));
			}
			else if (submitMessage.Result == SubmitResultEnum.GotoPreCheckList)
			{
				await this.NavigateAsync<PreCheckListViewModel, PreCheckListParameters>(
					new PreCheckListParameters { Mode  = this.Mode });
			}
			else
			{
				await this.NavigateAsync<ValorizationViewModel, ValorizationParameters>(
					new ValorizationParameters
					{ 
						Mode = this.Mode
					});
			}
		}


		/// <summary>
		/// This is async void, so exceptions from the cancel flow are not returned to the caller.
		/// </summary>
		protected override async void OnBack()
		{
			await CancelExecutionAsync(true);
		}
		/// <summary>
		/// Online, a confirmation is asked only while BarcodeValid is true. That field starts false
		/// and becomes true once BarcodeNumber is set to a valid or empty value. In the anomaly
		/// case a null answer counts as no. A confirmed cancel ends the execution, reports
		/// analytics and publishes the cancel message.
		/// </summary>
		public override async Task<bool> CancelExecutionAsync(bool gotoMain)
		{
			bool isCanceled = true;
			if (ExecutionMode == ExecutionModeEnum.Online)
			{
				//Check BarcodeValid => conditions to cancell
				if (BarcodeValid)
				{
					if (_anomalyKeepSelectedServices)
					{
						NotificationGenericQuestionResult result = await NotificationManager.PublishGenericQuestionNotificationAsync(_anomalyKeepSelectedServicesExitMessage);
						isCanceled = result != null && result.Answer == NotificationTwoWayAnswersEnum.Yes;
					}
					else
					{
						NotificationResultWithParameters result = await NotificationManager.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage());
						isCanceled = result.Answer == NotificationTwoWayAnswersEnum.Yes;
					}
				}
				if (isCanceled)
				{
					await this.CancelCurrentExecutionAsync(gotoMain);
					await AnalyticsManager.ScreenCancelledAsync(this);
					await NotificationManager.PublishAsync(new NotificationServiceDetailsCancelMessage(this));
				}
				return isCanceled;
			}
			
			// Offline with anomaly retention, a yes answer either runs the full cancel, when the
			// screen was reached from main, or only closes this context. Any other answer keeps
			// the screen open.
			if (_anomalyKeepSelectedServices)
			{
				NotificationGenericQuestionResult result = await NotificationManager.PublishGenericQuestionNotificationAsync(_anomalyKeepSelectedServicesExitMessage);
				if (result != null && result.Answer == NotificationTwoWayAnswersEnum.Yes)
				{
					if (_navigateFromMain)
					{
						await this.CancelCurrentExecutionAsync(gotoMain);
						await AnalyticsManager.ScreenCancelledAsync(this);
						await NotificationManager.PublishAsync(new NotificationServiceDetailsCancelMessage(this));
					}
					else
					{
						CloseAndRemoveContext(this);
					}
					return true;
				}

				return false;
			}

			// Otherwise the presentation decides whether to cancel. On success, only analytics is
			// reported when the screen was reached from main; in the other case the context is
			// closed.
			bool result2 = await TypedPresentation.TryCancelAsync(gotoMain, ServicesDetailPresentation, ExecutionMode, _navigateFromMain);
			if (result2)
			{
				if (_navigateFromMain)
				{
					await AnalyticsManager.ScreenCancelledAsync(this);
				}
				else
				{
					CloseAndRemoveContext(this);
				}
			}

			return result2;
		}
		/// <summary>
		/// Scans are always processed as PendingPickup. Manual entry uses PendingManual, and
		/// refresh uses the page's own pick type.
		/// </summary>
		protected override Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
		{
			return AddBarcodeAsync(barcodeText, symbology, ServicePickTypeEnum.PendingPickup);
		}

		/// <summary>
		/// Empty barcodes are ignored. Online, a downloading placeholder is shown first. An empty
		/// service id from the presentation means nothing was added. On the main thread a new
		/// service gets a page that is appended and scrolled to its last index. An existing service
		/// has its details replaced online, and is scrolled into view here only offline, because
		/// the replacement already scrolls online.
		/// </summary>
		private async Task AddBarcodeAsync(string barcode, SymbologyEnum symbology, ServicePickTypeEnum pickType)
		{
			if (barcode.IsNullOrEmpty())
			{
				return;
			}
			await SetDownloadingPresentationAsync(barcode);
			string serviceId = await TypedPresentation.ProcessBarcodeAsync(barcode, pickType, ServicesDetailPresentation, ExecutionMode, AllPointCorners, AllStates, AllPointCornerStates);

			if (serviceId.IsNullOrEmpty())
			{
				return;
			}
			LastSelectedServiceId = serviceId;
			InvokeOnMainThread(() =>
			{
				var details = ServicesDetailPresentation.FirstOrDefault(s => s.ServiceNumber == serviceId);
				var detailsVM = ServicesDetail.FirstOrDefault(s => s.Details.ServiceNumber == serviceId);
				if (detailsVM is null)
				{
					var serviceVM = new ServiceDetailViewModel(this, details);
					ServicesDetail.Add(serviceVM);

					NotificationManager.PublishAsync(new NotificationForceItemVisibleMessage(this, ServicesDetail.Count - 1));
				}
				else
				{
					ReplaceOnlineDetailsInViewModel(serviceId, details);
					if (!IsOnline)
					{
						NotificationManager.PublishAsync(new NotificationForceItemVisibleMessage(this, ServicesDetail.IndexOf(detailsVM)));
					}
				}

				UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.BarcodeMenuOnly);
			});
		}
		/// <summary>
		/// Copies the resulting mode into the presentation so that the presentation also holds it.
		/// </summary>
		public override async Task ToggleBarcodeReadTypeAsync(bool publishInfoNotification = true)
		{
			await base.ToggleBarcodeReadTypeAsync(publishInfoNotification);
			PresentationContainer.ServiceDetails.BarcodeReadType = BarcodeReadType;
		}

		/// <summary>
		/// An empty number counts as valid, so a blank field shows no error.
		/// </summary>
		private void ValidateBarcode()
		{
			BarcodeValid = true;
			if (!string.IsNullOrEmpty(BarcodeNumber))
			{
				BarcodeValid = ServiceBarcodeLogic.Instance.Validate(BarcodeNumber);
			}

			if (BarcodeValid)
			{
				BarcodeErrorMessage = null;
			}
			else
			{
				BarcodeErrorMessage = TextSource.GetText(Resources.Message_Error_InvalidBarcode);
			}
		}
		private void OnAcceptBarcode()
		{
			// Only a non-empty, valid number is added. The add is started without being awaited.
			if (!string.IsNullOrEmpty(BarcodeNumber) && BarcodeValid)
			{
				AddBarcodeAsync(BarcodeNumber, SymbologyEnum.OTHER, ServicePickTypeEnum.PendingManual);
			}
		}

		/// <summary>
		/// A one-shot read: it returns true once after RefreshList is set, and false after that.
		/// </summary>
		public bool ShouldRefreshList()
		{
			if (RefreshList)
			{
				RefreshList = false;
				return true;
			}
			return RefreshList;
		}

		private void GotoAssignmentWithBarcodes(ServiceAssignmentTypeEnum assignmentType)
		{
			// The map is keyed by barcode, so duplicate barcodes make ToDictionary throw. The
			// navigation starts in First mode and is not awaited.
			Dictionary<string, ServicePickTypeEnum> asignmentAllServices = ServicesDetailPresentation.ToDictionary(k => k.ServiceBarcode, v => v.PickType);
			string jsonSelectedServices = JsonConverter.SerializeObject(asignmentAllServices);
			this.NavigateAsync<SelfAssignViewModel, SelfAssignParameters>(new SelfAssignParameters
			{
				Mode = InitializeModeEnum.First, AssignmentType = assignmentType, Barcodes = jsonSelectedServices
			});
		}

		#region Validation methods

		/// <summary>
		/// Compares each entry with the one before it; a null Service counts as a null type. Empty
		/// and one-item lists give true.
		/// </summary>
		protected bool AllServicesHaveSameType
		{
			get
			{
				IDetailsPresentation previousService = null;
				foreach (IDetailsPresentation service in ServicesDetailPresentation)
				{
					if (previousService != null)
					{
						if (service.Service?.ServiceType != previousService.Service?.ServiceType)
						{
							return false;
						}
					}
					previousService = service;
				}
				return true;
			}
		}
		/// <summary>
		/// An entry without a service or a number fails this check. An empty list gives true, as it
		/// does for AllServicesAreFinalized.
		/// </summary>
		protected bool AllServicesArePending
		{
			get
			{
				foreach (IDetailsPresentation service in ServicesDetailPresentation)
				{
					if (service.Service is null || service.Service.Number.IsNullOrEmpty())
					{
						return false;
					}
					if (service.Service.IsFinalized())
					{
						return false;
					}
				}
				return true;
			}
		}
		protected bool AllServicesAreFinalized
		{
			get
			{
				foreach (IDetailsPresentation service in ServicesDetailPresentation)
				{
					if (service.Service is null || service.Service.Number.IsNullOrEmpty())
					{
						return false;
					}
					if (!service.Service.IsFinalized())
					{
						return false;
					}
				}
				return true;
			}
		}
		protected bool AllSevicesAreDeliveries
		{
			get
			{
				// Gives false when the list is null, but true when the list is empty, because All
				// on an empty sequence is true.
				return ServicesDetailPresentation?.All(s => s.Service != null && !s.Service.Number.IsNullOrEmpty() && s.Service.IsDeliveryType()) ?? false;
			}
		}
		protected bool HasEmptyDetails
		{
			get
			{
				// True for a single entry whose Presentation is null or empty.
				// ReplaceOnlineDetailsInViewModel then targets that first page whatever its
				// number.
				return ServicesDetailPresentation?.Count == 1 && ServicesDetailPresentation.First().Presentation.IsNullOrEmpty();
			}
		}

		/// <summary>
		/// Only online and only for a barcode that ServiceBarcodeLogic validates: the downloading
		/// presentation for the service number decoded from it is put into that service's page
		/// before the real processing.
		/// </summary>
		private async Task SetDownloadingPresentationAsync(string barcode)
		{
			if (IsOnline && ServiceBarcodeLogic.Instance.Validate(barcode))
			{
				string serviceNumber = ServiceBarcodeLogic.Instance.GetServiceNumber(barcode);
				var presentation = await TypedPresentation.GetDownloadingOnlinePresentationAsync(serviceNumber);
				ReplaceOnlineDetailsInViewModel(serviceNumber, presentation);
			}
		}
		
		/// <summary>
		/// Does nothing offline. The target is the single empty page, or the page with a matching
		/// number. If no page is found, nothing changes; otherwise that page is scrolled into view
		/// on the main thread.
		/// </summary>
		private void ReplaceOnlineDetailsInViewModel(string serviceNumber, IDetailsPresentation detailsPresentation)
		{
			if (IsOnline)
			{
				ServiceDetailViewModel serviceVM = HasEmptyDetails ? ServicesDetail.FirstOrDefault() : ServicesDetail.FirstOrDefault(vm => vm.Details.ServiceNumber == serviceNumber);
				serviceVM?.ReplaceDetails(detailsPresentation);
				if (serviceVM != null)
				{
					InvokeOnMainThread(() => NotificationManager.PublishAsync(new NotificationForceItemVisibleMessage(this, ServicesDetail.IndexOf(serviceVM))));
				}
			}
		}
		/// <summary>
		/// Example: a pickup together with a delivery gives false, as does any finalized service.
		/// </summary>
		private bool CanFinalizeOnlineServices()
		{
			return AllServicesHaveSameType && AllServicesArePending;
		}

		/// <summary>
		/// Returns without doing anything offline or when an execution is already active. The
		/// execution is begun with the first entry's number, used twice, and its service type. Each
		/// service then marks the execution late if it is waiting; the last waiting service sets
		/// the date. Each service is added with its single barcode. logCheckPoint records the last
		/// step for the error log, and the exception is rethrown so photos and advancing stop. An
		/// empty list throws at First and follows the same path.
		/// </summary>
		public async Task EnsureExecutionIsStartedForOnlineModeAsync(IList<IDetailsPresentation> multipleDetails, ExecutionModeEnum currentExecutionMode)
		{
			if (currentExecutionMode != ExecutionModeEnum.Online)
			{
				return;
			}
			if (CurrentExecution.Instance.ExecutionActive)
			{
				return;
			}

			string logCheckPoint = "";
			try
			{
				CurrentExecution currentExecution = CurrentExecution.Instance;
				var serviceType = multipleDetails.First().Service.ServiceType;
				var operationNumber = multipleDetails.First().ServiceNumber;
				logCheckPoint = $"Begin execution: {operationNumber}; {serviceType.ToString()}; {LoggedUser.User.Username}";
				await currentExecution.BeginExecutionAsync(operationNumber, serviceType, LoggedUser.User.Username, operationNumber, AllPointCornerStates, AllPointCorners, ExecutionModeEnum.Online);

				foreach (var detail in multipleDetails)
				{
					logCheckPoint = $"Get service details: {detail.ServiceNumber}";
					if (await detail.Service.IsWaitingAsync(AllStates, AllStateParameters))
					{
						currentExecution.Execution.OperationLate = true;
						currentExecution.Execution.Date = await detail.Service.WaitingDatetimeAsync(AllStates, AllStateParameters);
					}

					logCheckPoint = $"Add service execution: {detail.ServiceNumber}";
					await currentExecution.AddServiceExecutionAsync(detail.Service, detail.PickType, AllPointCornerStates, AllPointCorners, new[] {detail.ServiceBarcode}, false);
				}
			}
			catch (Exception ex)
			{
				await LoggingManager.Instance.ErrorAsync(ex, "ServiceDetailsPresentation.EnsureExecutionIsStartedForOnlineModeAsync (" + logCheckPoint + ")");
				throw;
			}
		}
		#endregion
		#endregion
	}
}
