/*
 * Drives a screen listing the volumes of the first service in the current execution, where the
 * courier adds volumes by scanning or typing barcodes, selects or deletes them, taps one to
 * deposit it, and then finishes or backs out. Prepare must run first: it takes the service
 * execution, copies the navigation data and builds Volumes from it, and every later method reads
 * that state. Scans enter through ProcessBarcodeReaderResultAsync and typed codes through
 * AcceptBarcodeCommand; both go through ValidateBarcode and then AddBarcode. Volumes and
 * SelectedVolumes are the on-screen lists, and additions and deletions are also applied to the
 * service execution's own volume list.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using DepositStateEnum = PelviDor.Mobile.Business.Entities.Operation.Volumes.VolumeDepositStateEnum;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Main;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Localization;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Presentation.Logic.Common;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Plugin.Permissions.Abstractions;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Presentation.Logic.Services;
using MvvmCross;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using JalvaNex.Plugins.Device.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using JalvaNex.Plugins.Barcode.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using Xamarin.Essentials;

namespace PelviDor.Mobile.Application.Core.ViewModels.Citibox
{
	public class AffectedVolumesViewModel : CourierBaseViewModel, IExecutionViewModel, IMvxViewModel<AffectedVolumesParameters>
	{
		#region Fields

		/// <summary>
		/// Service number of the service in Prepare; AddBarcode only accepts barcodes whose decoded
		/// service number equals it.
		/// </summary>
		private string _currentServiceNumber;
		private ServiceExecution _currentServiceExecution;
		private string _subTitle;
		private bool _areVolumesdeposited;
		private string _volumesdepositedInfo;
		private bool _volumesdepositedInfoVisible;
		/// <summary>
		/// Subtitle from the navigation parameters, passed to each deposit made from
		/// OnAffectedVolumeClick.
		/// </summary>
		public string _signatureSubTitle = "";

		// BARCODE
		private string _errorMessage;
		private FinishExecutionResultEnum _lastFinishExecutionResult = FinishExecutionResultEnum.None;
		/// <summary>
		/// Starts with the red icon; OnVolumesdepositedChange switches it to blue while
		/// AreVolumesdeposited is true.
		/// </summary>
		private string _volumesdepositedInfoImage = "ic_notif_oops_red";
		private string _userEntryIcon;
		private int _totalBarcodesProcessed;
		private bool _currentServiceManagementByVolume;
		private readonly ICommand _acceptBarcodeCommand;
		private string _barcodeHint = "";
		private string _barcodeNumber = string.Empty;
		/// <summary>
		/// Starts true; ValidateBarcode resets it on every check, and AddBarcode does nothing
		/// unless it is true.
		/// </summary>
		private bool _barcodeValid = true;

		#endregion

		#region Properties

		public override ContextualMenuInitializationModeEnum ContextualMenuInitializationMode => ContextualMenuInitializationModeEnum.None;

		public override bool CanChangeBarcodeReadType => true;

		protected AffectedVolumesParameters NavigationParameters { get; private set; }

		public string SubTitle
		{
			get => _subTitle;
			set
			{
				if (_subTitle != value)
				{
					_subTitle = value;
					RaisePropertyChanged(() => SubTitle);
				}
			}
		}

		public bool AreVolumesdeposited
		{
			get => _areVolumesdeposited;
			set
			{
				if (_areVolumesdeposited != value)
				{
					_areVolumesdeposited = value;
					RaisePropertyChanged(() => AreVolumesdeposited);
				}
			}
		}

		public string VolumesdepositedInfo
		{
			get => _volumesdepositedInfo;
			set
			{
				if (_volumesdepositedInfo != value)
				{
					_volumesdepositedInfo = value;
					RaisePropertyChanged(() => VolumesdepositedInfo);
				}
			}
		}

		public string VolumesdepositedInfoImage
		{
			get => _volumesdepositedInfoImage;
			set
			{
				if (_volumesdepositedInfoImage != value)
				{
					_volumesdepositedInfoImage = value;
					RaisePropertyChanged(() => VolumesdepositedInfoImage);
				}
			}
		}

		public bool VolumesdepositedInfoVisible
		{
			get => _volumesdepositedInfoVisible;
			set
			{
				if (_volumesdepositedInfoVisible != value)
				{
					_volumesdepositedInfoVisible = value;
					RaisePropertyChanged(() => VolumesdepositedInfoVisible);
				}
			}
		}

		#region Barcode

		public string BarcodeHint
		{
			get => _barcodeHint;
			protected set
			{
				if (_barcodeHint != value)
				{
					_barcodeHint = value;
					RaisePropertyChanged(() => BarcodeHint);
				}
			}
		}
		
		public string BarcodeNumber
		{
			get => _barcodeNumber;

			set
			{
				if (_barcodeNumber != value)
				{
					_barcodeNumber = value;
					RaisePropertyChanged(() => BarcodeNumber);
				}
			}
		}
		
		public bool BarcodeValid
		{
			get => _barcodeValid;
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
		/// Set only for typed entries; scanner errors are reported through notifications instead.
		/// </summary>
		public string ErrorMessage
		{
			get { return _errorMessage; }
			set
			{
				_errorMessage = value;
				RaisePropertyChanged(() => ErrorMessage);
			}
		}

		public ObservableCollection<AffectedVolume> Volumes
		{
			get => _volumes;
			set
			{
				if (_volumes != value)
				{
					_volumes = value;
					RaisePropertyChanged(() => Volumes);
				}
			}
		}

		/// <summary>
		/// SelectedVolumes holds items of Volumes, and RefreshContextOptions depends on it, so a
		/// selection change re-evaluates the delete option.
		/// </summary>
		[PropagateCollectionChange]
		public ObservableCollection<AffectedVolume> SelectedVolumes
		{
			get => _selectedVolumes;
			set
			{
				if (_selectedVolumes != value)
				{
					_selectedVolumes = value;
					RaisePropertyChanged(() => SelectedVolumes);
				}
			}
		}

		public bool SingleSelection => false;

		public string UserEntryIcon
		{
			get => _userEntryIcon;
			set
			{
				if (_userEntryIcon != value)
				{
					_userEntryIcon = value;
					RaisePropertyChanged(() => UserEntryIcon);
				}
			}
		}

		public int TotalBarcodesProcessed
		{
			get => _totalBarcodesProcessed;
			protected set
			{
				if (_totalBarcodesProcessed != value)
				{
					_totalBarcodesProcessed = value;
					RaisePropertyChanged(() => TotalBarcodesProcessed);
				}
			}
		}

		public bool CurrentServiceManagementByVolume
		{
			get => _currentServiceManagementByVolume;
			protected set
			{
				if (_currentServiceManagementByVolume != value)
				{
					_currentServiceManagementByVolume = value;
					RaisePropertyChanged(() => CurrentServiceManagementByVolume);
				}
			}
		}

		/// <summary>
		/// True when the execution still has a post check list or returns to pick; both flags are
		/// filled in Initialize.
		/// </summary>
		protected bool AdvanceIsNotFinal => ExecutionHasPostCheckList || ExecutionHasReturnsToPick;

		protected bool ExecutionHasPostCheckList { get; set; }

		protected bool ExecutionHasReturnsToPick { get; set; }

		public ICommand AcceptBarcodeCommand => _acceptBarcodeCommand;

		#endregion

		#endregion

		#region BarcodeProperties

		/// <summary>
		/// Resolved from the IoC container on every access.
		/// </summary>
		protected IBarcodeReadFeedback BarcodeReadFeedback => Mvx.IoCProvider.Resolve<IBarcodeReadFeedback>();
		private ObservableCollection<AffectedVolume> _volumes = new ObservableCollection<AffectedVolume>();
		private ObservableCollection<AffectedVolume> _selectedVolumes = new ObservableCollection<AffectedVolume>();

		#endregion

		public AffectedVolumesViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
		{
			// The accept command runs validation and then AddBarcode for the typed BarcodeNumber.
			_acceptBarcodeCommand = new MvxAsyncCommand(OnAcceptBarcode);
		}

		protected override IList<IOption> CreateProvidedContextCommands()
		{
			IList<IOption> options = base.CreateProvidedContextCommands();
			options.Add(OPTION_BARCODE);
			options.Add(OPTION_ADVANCE);
			options.Add(OPTION_BARCODEREADTYPE);
			// Adds the delete-selected option beside the barcode, advance and read type options.
			options.Add(new OptionExtended(Constants.OPTIONBASE_DELETESELECTED, TextSource.GetText(Constants.OPTIONBASE_DELETESELECTED.ResourceKey), ProcessOptionCommand));

			return options;
		}

		public override void UpdateAvailableContextCommands()
		{
			base.UpdateAvailableContextCommands();
			// Advance is offered only when no menu is open and the volumes are flagged as
			// deposited.
			AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o => { o.IsActive = !IsMenuOptionsVisible && AreVolumesdeposited; });
			AvailableContextCommands.SafeUpdateOption("MENUITEMID_DELETESELECTED",
				o =>
				{
					// Deleting needs at least one selected volume and is never offered when the
					// service requires all barcodes, since those volumes cannot be removed.
					o.IsActive = !IsMenuOptionsVisible && SelectedVolumes.SafeCount() > 0 && !CurrentServiceManagementByVolume;
				});
			AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODEREADTYPE", o =>
			{
				o.IsActive = !IsMenuOptionsVisible;
			});
			AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODE", o =>
			{
				o.IsActive = !IsMenuOptionsVisible;
			});
			AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODEREADTYPE", o =>
			{
				// The label names the mode the toggle switches to: in continuous mode it shows the
				// normal label, otherwise the continuous one.
				o.Text = BarcodeReadType == BarcodeReadTypeEnum.Continuous ? TextSource.GetText("Label_MenuItem_Main_Services_BarcodeNormal") : TextSource.GetText("Label_MenuItem_Main_Services_BarcodeContinuous");
			});
		}

		public override async Task<bool> ProcessOptionAsync(string selectedOption)
		{
			switch (selectedOption)
			{
				case "MENUITEMID_BARCODEREADTYPE":
					// Every handled option returns true; unknown ids go to the base class.
					await ToggleBarcodeReadTypeAsync(true);
					return await Task.FromResult(true);

				case "MENUITEMID_BARCODE":
					BarcodeToggleCommand.Execute(null);
					return await Task.FromResult(true);

				case "MENUITEMID_DELETESELECTED":
					DeleteSelectedVolumes();
					return await Task.FromResult(true);

				case "MENUITEMID_ADVANCE":
					await FinishServiceAsync();
					return await Task.FromResult(true);

				default:
					return await base.ProcessOptionAsync(selectedOption);
			}
		}

		protected override async Task OnViewShownAsync()
		{
			await base.OnViewShownAsync();
			await NotificationManager.PublishInfoNotificationAsync(TextSource.GetText("Label_Message_ReadAffectedVolumes"));
		}

		public override async Task Initialize()
		{
			await base.Initialize();
			// Both flags feed AdvanceIsNotFinal and are read from the execution after the base
			// initialization.
			ExecutionHasReturnsToPick = await CurrentExecution.Instance.Execution.HasReturnsToPickAsync(ServiceReturnTypesFactory);
			ExecutionHasPostCheckList = await CurrentExecution.Instance.Assistant.HasAssistantAsync(ScreenEnum.PostCheckList);
		}

		/// <summary>
		/// The parcel's data handed over by the navigation, sent with each deposit.
		/// </summary>
		protected string TrackingNumber { get; private set; }
		protected string LabelCode { get; private set; }
		protected string PhoneNumber { get; private set; }
		protected string Notes { get; private set; }
		protected ServicePickTypeEnum PickType { get => _pickType; private set => _pickType = value; }

		#region IExecutionViewModel
		public void Prepare(AffectedVolumesParameters parameter)
		{
			NavigationParameters = parameter;
			// Only the first service execution is used; First throws if the execution has none.
			_currentServiceExecution = CurrentExecution.Instance.Execution.ServicesExecution.Values.First();

			TrackingNumber = parameter.TrackingNumber;
			LabelCode = parameter.LabelCode;
			PhoneNumber = parameter.PhoneNumber;
			Notes = parameter.Notes;
			PickType = parameter.PickType;
			_signatureSubTitle = parameter.SubTitle;
			// Counts volumes already deposited, so reopening the screen shows earlier deposits in
			// the confirmation text and TotalBarcodesProcessed.
			TotalBarcodesProcessed = _currentServiceExecution.CountDepositedVolumes();
			_currentServiceNumber = _currentServiceExecution.ServiceNumber;
			// AllBarcodes mode locks the list: items get AllowDelete false, delete is hidden and
			// AddBarcode adds no new volumes.
			CurrentServiceManagementByVolume = _currentServiceExecution.VolumeManagement == VolumesManagementEnum.AllBarcodes;
			BarcodeHint = TextSource.GetText("Label_Message_VolumesReceivedHint");
			UserEntryIcon = CurrentExecution.Instance.Execution.IsDeliveryType() ? "ic_list_send_green" : "ic_list_send_blue";
			VolumesdepositedInfo = string.Format(TextSource.GetText("Label_item_DepositedVolumesConfirmations"), TotalBarcodesProcessed);
			// CreateVolumeList must run before SetSubtitle, as the subtitle counts Volumes.
			CreateVolumeList();
			SetSubtitle();
			VolumesdepositedInfoVisible = _currentServiceExecution.CountDepositedVolumes() > 0;
		}

		/// <summary>
		/// Builds "service, listed/processed label, payment". With service S1, 3 listed volumes, a
		/// processed sum of 5 and a payment of 12.5 it gives "S1, 3/5 &lt;volumes label&gt;,
		/// 12.50€".
		/// </summary>
		private void SetSubtitle()
		{
			SubTitle = string.Format(
				"{0}, {1}, {2}",
				_currentServiceExecution.ServiceNumber,
				string.Format(
					"{0}/{1} {2}",
					Volumes.SafeCount(),
					CurrentExecution.Instance.Execution?.ServicesExecution.GetProcessedVolumesSum(),
					TextSource.GetText("SignatureCaptureController_Subtitle_Volumes")),
				string.Format("{0:0.00}€", CurrentExecution.Instance.Execution.TotalPayment));
		}
		#endregion

		/// <summary>
		/// Runs when SelectedVolumes changes so the delete option follows the selection.
		/// </summary>
		[DependsOn(nameof(SelectedVolumes))]
		private void RefreshContextOptions()
		{
			UpdateAvailableContextCommandsAsync();
		}

		/// <summary>
		/// Runs when AreVolumesdeposited changes: the advance option follows it and the info image
		/// turns blue or red.
		/// </summary>
		[DependsOn(nameof(AreVolumesdeposited))]
		void OnVolumesdepositedChange()
		{
			UpdateAvailableContextCommandsAsync();
			VolumesdepositedInfoImage = AreVolumesdeposited ? "ic_notif_oops_blue" : "ic_notif_oops_red";
		}

		/// <summary>
		/// Tapping a volume deposits it; the number is stored on the execution and the execution is
		/// serialized after the deposit completes.
		/// </summary>
		public async void OnAffectedVolumeClick(AffectedVolume affectedBarcode)
		{
			// The number is padded to three digits, so "7" is stored as "007"; Convert.ToInt32
			// throws if Number is not numeric.
			CurrentExecution.Instance.CitiboxDepositedVolume = string.Format("{0:000}", Convert.ToInt32(affectedBarcode.Number));
			await DepositSimpleParcelAsync(GetServiceNumberWithBarcodeId(TrackingNumber, affectedBarcode.Number), LabelCode, PhoneNumber, Notes, PickType, _signatureSubTitle, true, string.Format("{0:000}", affectedBarcode.Number));
			await CurrentExecution.Instance.SerializeAsync();
		}

		#region Barcode
		#region Barcode Private Methods

		/// <summary>
		/// Rebuilds Volumes from the volumes the service execution still has to deposit, replacing
		/// the collection rather than editing it.
		/// </summary>
		private void CreateVolumeList()
		{
			var volumenList = new List<AffectedVolume>();
			foreach (var volume in _currentServiceExecution.GetVolumesToDeposit())
			{
				// Display text is the volume label plus the three-digit number, such as "<label>
				// 004" for volume 4.
				var itemVolume = new AffectedVolume {
					Number = volume.Number.ToString(),
					DisplayValue = string.Format("{0} {1:000}", TextSource.GetText("Label_Item_Volume"), volume.Number),
					AllowDelete = !CurrentServiceManagementByVolume
				};
				volumenList.Add(itemVolume);
			}
			Volumes = new ObservableCollection<AffectedVolume>(volumenList);
			VolumesdepositedInfoVisible = _currentServiceExecution.CountDepositedVolumes() > 0;
		}
		 
		/// <summary>
		/// Removes each selected volume from the list and, for volumes not flagged as added outside
		/// the courier context, from the service execution as well.
		/// </summary>
		private void DeleteSelectedVolumes()
		{
			// The numbers are copied with ToList before the loop so it does not enumerate a
			// collection that may change while items are removed.
			foreach (var number in SelectedVolumes.Select(s => s.Number).ToList())
			{
				// First throws if a selected number is no longer in Volumes.
				Volumes.Remove(Volumes.First(s => s.Number == number));

				if (_currentServiceExecution.Volumes.Any(a => a.Number == Convert.ToInt32(number) && !a.IsAddedOutsideCourierContext))
				{
					_currentServiceExecution.RemoveVolume(Convert.ToInt32(number));
				}
			}
			// After the removals the subtitle, deposit info and menu options are refreshed to
			// match the shorter list.
			SetSubtitle();
			VolumesdepositedInfoVisible = _currentServiceExecution.CountDepositedVolumes() > 0;
			RefreshContextOptions();
		}

		/// <summary>
		/// Acts on the finish result handed over at navigation, not on a result computed here.
		/// </summary>
		public async Task FinishServiceAsync()
		{
			var result = NavigationParameters.LastFinishExecutionResultEnum;
			// A wrong payment method shows that result's text as an error and leaves the execution
			// open.
			if (result.Has(FinishExecutionResultEnum.WrongPaymentMethod))
			{
				string value = result.Value.GetText();
				await OnSubmiteErrorMissingFilesAsync(value);
			}
			else if (result.Has(FinishExecutionResultEnum.ServiceInError))
			{
				await CurrentExecution.Instance.CancelExecutionAsync();
				await NavigateAsync<ServicesConfirmationViewModel, ServicesConfirmationParameters>(new ServicesConfirmationParameters {
					Mode = Mode
				});
			}
			else
			{
				// No result or an accepted result cancels the execution and returns to the main
				// screen with a success message; any other result does nothing.
				if (!result.HasValue || result.Has(FinishExecutionResultEnum.Acepted))
				{
					await CurrentExecution.Instance.CancelExecutionAsync();
					await NavigateAsync<MainViewModel, MainParameters>(new MainParameters {
						NavigationParameters = new MainViewModelNavigationParameters
							{
								Mode = Mode,
								MessageToShow = TextSource.GetText("Message_Success_OperationCompleted")
							}
					});
				}
			}
		}

		#endregion

		#region Barcode Protected Methods

		/// <summary>
		/// Asks before leaving; on a positive answer, volumes added here that were not deposited
		/// are removed from the service execution.
		/// </summary>
		protected override async void OnBack()
		{
			var confirmationAnswer = await NotificationManager.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage(this, TextSource.GetText("Message_Question_ConfirmLooseChanges")));
			if (confirmationAnswer is NotificationQuestionAnswerResult confirmationResult && confirmationResult.Answer == NotificationTwoWayAnswersEnum.Positive)
			{
				foreach (var barcode in Volumes.Select(s => s.Number).ToList())
				{
					var identifier = Convert.ToInt32(barcode);
					if (_currentServiceExecution.VolumeIsNotDepositedAndWasAddedInCourierContext(identifier))
					{
						_currentServiceExecution.RemoveVolume(identifier);
					}
				}
				// If any volume has a deposit state, the execution is cancelled and the main
				// screen shows success; otherwise the context is simply closed.
				if (_currentServiceExecution.Volumes.Any(a => a.DepositState != DepositStateEnum.None))
				{
					await this.CancelCurrentExecutionAsync(true, ViewModelContext);
					await NavigateAsync<MainViewModel, MainParameters>(new MainParameters
					{
						NavigationParameters = new MainViewModelNavigationParameters 
						{
							Mode = Mode,
							MessageToShow = TextSource.GetText("Message_Success_OperationCompleted")
						}
					});
				}
				else
				{
					CloseAndRemoveContext(this);
				}
			}
		}

		/// <summary>
		/// Scanned codes are validated in scanner mode, so errors go to notifications and not
		/// ErrorMessage; the menu is refreshed afterwards.
		/// </summary>
		protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
		{
			ValidateBarcode(barcodeText, true);
			await AddBarcode(barcodeText, true);
			await UpdateAvailableContextCommandsAsync();
		}

		#endregion

		#region Barcode Private methods

		/// <summary>
		/// Only barcodes typed as volume barcodes pass. barcodeContext true means a scan, and
		/// showBeep false lets typed text be checked without sound or notification.
		/// </summary>
		private void ValidateBarcode(string barcode, bool barcodeContext, bool showBeep = true)
		{
			ServiceBarcodeTypeEnum barcodeType = ServiceBarcodeLogic.Instance.GetBarcodeType(barcode);
			BarcodeValid = false;
			if (barcodeType == ServiceBarcodeTypeEnum.Volume)
			{
				ErrorMessage = null;
				BarcodeValid = true;
			}
			else
			{
				if (showBeep)
				{
					// These calls are not awaited, so validation returns before the feedback
					// finishes.
					BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
					NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_InvalidBarcode"));
				}

				BarcodeValid = false;
				if (!barcodeContext)
				{
					ErrorMessage = TextSource.GetText("Message_Error_InvalidBarcode");
				}
			}
		}

		#endregion

		#region Barcode Events

		/// <summary>
		/// Checks typed text as it changes, silently, so BarcodeValid and ErrorMessage track the
		/// entry field.
		/// </summary>
		[DependsOn(nameof(BarcodeNumber))]
		private void OnBarcodeNumberChanged()
		{
			ValidateBarcode(BarcodeNumber, false, false);
		}

		private async Task OnAcceptBarcode()
		{
			ValidateBarcode(BarcodeNumber, false);
			await AddBarcode(BarcodeNumber, false);
		}
		
		/// <summary>
		/// Steps, in order: service number must match; a full list only toggles selection; a new
		/// volume is added unless all barcodes are required; a known volume toggles selection.
		/// Subtitle, info visibility and menus are refreshed at the end even when nothing changed.
		/// </summary>
		private async Task AddBarcode(string barcode, bool barcodeContext)
		{
			if (BarcodeValid)
			{
				// The service number and volume are both decoded from the barcode, so a code from
				// another service is rejected even if it is a valid volume code.
				string serviceNumber = ServiceBarcodeLogic.Instance.GetServiceNumber(barcode);
				var barcodeType = ServiceBarcodeLogic.Instance.GetBarcodeType(barcode);
				if (_currentServiceNumber == serviceNumber)
				{
					int volume = Convert.ToInt32(ServiceBarcodeLogic.Instance.GetVolumes(barcode));
					// When the list already holds as many volumes as the service has processed, a
					// scan only toggles selection and reports that the limit is exceeded.
					if (Volumes.SafeCount() == _currentServiceExecution.VolumesProcessed)
					{
						SelectUnSelectVolume(volume);
						await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_AffectedVolumesExceeded"));
						return;
					}

					if (!Volumes.Any(a => Convert.ToInt32(a.Number) == volume) && !CurrentServiceManagementByVolume)
					{
						if (!string.IsNullOrEmpty(volume.ToString()))
						{
							await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Success);
							await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Common_Notification_BarcodeCorrect"));
							ErrorMessage = null;
							AffectedVolume affectedVolume = new AffectedVolume {
								DisplayValue = string.Format("{0} {1:000}", TextSource.GetText("Label_Item_Volume"), Convert.ToInt32(volume)),
								AllowDelete = !CurrentServiceManagementByVolume,
								Number = volume.ToString()
							};
							Volumes.Add(affectedVolume);
							// Adds the volume to the service execution too, credited to the logged
							// user, and marks it as added in the courier context so a back-out can
							// remove it again.
							_currentServiceExecution.AddVolume(barcode, LoggedUser.User.UserID);
							_currentServiceExecution.Volumes.First(a => a.Number == Convert.ToInt32(volume)).IsAddedOutsideCourierContext = false;
						}
						else
						{
							await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
							await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_InvalidBarcode"));
							BarcodeValid = false;
						}
					}
					else
					{
						// A volume already known to the service, or any scan in AllBarcodes mode,
						// is treated as a repeat: it sounds the repeat tone and toggles selection
						// of that volume.
						if (_currentServiceExecution.VolumeExists(Convert.ToInt32(volume)))
						{
							await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.RepeatBarcode);
							await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Common_Notification_RepeatedBarcode"));
							BarcodeValid = true;
							SelectUnSelectVolume(volume);
							return;
						}
						else
						{
							SelectUnSelectVolume(volume);
							await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.RepeatBarcode);
							await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Common_Notification_RepeatedBarcode"));
							BarcodeValid = true;
						}
					}
				}
				else
				{
					await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
					await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_InvalidBarcode"));
				}
			}
			SetSubtitle();
			VolumesdepositedInfoVisible = _currentServiceExecution.CountDepositedVolumes() > 0;
			await UpdateAvailableContextCommandsAsync();
		}
		
		/// <summary>
		/// Toggles selection of the volume with that number: removes it if selected, otherwise adds
		/// it when it is in Volumes; unknown numbers are ignored.
		/// </summary>
		private void SelectUnSelectVolume(int volume)
		{
			if (SelectedVolumes.Any(a => Convert.ToInt32(a.Number) == volume))
			{
				// Removes the instance found in Volumes, which is the one SelectUnSelectVolume
				// added to SelectedVolumes.
				SelectedVolumes.SafeRemove(Volumes.First(a => Convert.ToInt32(a.Number) == volume));
			}
			else
			{
				if (Volumes.Any(a => Convert.ToInt32(a.Number) == volume))
				{
					SelectedVolumes.SafeAddMissing(Volumes.First(a => Convert.ToInt32(a.Number) == volume));
				}
			}
		}
	
		#endregion
		#endregion
	}
}
