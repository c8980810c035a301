/*
 * Drives a screen that gathers service barcodes for an anomaly, either scanned or typed in, and
 * returns them to the caller when it closes. Prepare copies the navigation parameters into
 * bindable state. Scans enter through ProcessBarcodeReaderResultAsync and typed entries through
 * AcceptBarcodeCommand; both pass through ValidateBarcode and then AddBarcode, which merges volume
 * scans into one entry per service number. Every add or delete recounts TotalBarcodes, rebuilds
 * SubTitle and refreshes the context menu. The advance option closes with the list, while back
 * clears the list and closes with an empty one.
 */
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Presentation.Logic.Common;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using GeoJSON.Net.Geometry;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using System.Windows.Input;
using System;
using System.Text.RegularExpressions;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Barcode.Common;

namespace PelviDor.Mobile.Application.Core.ViewModels.Anomalies
{
    public class AnomalyBarcodeListViewModel : PelviDorViewModel, IExecutionViewModel, IMvxViewModel<AnomalyBarcodeListParameters, List<AnomalyBarcodes>>, IMvxViewModelResult<List<AnomalyBarcodes>>
    {
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }


		/// <summary>
		/// When the view is finishing and the close source has not completed, it is canceled, so
		/// code awaiting its task gets a cancellation instead of waiting on a page that is gone.
		/// </summary>
		public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted)
                CloseCompletionSource?.TrySetCanceled();

            base.ViewDestroy(viewFinishing);
        }


        public override ContextualMenuInitializationModeEnum ContextualMenuInitializationMode => ContextualMenuInitializationModeEnum.UpdateCommandsOnTextBarcodeChanged;
        // Navigation Parameters
        protected AnomalyBarcodeListParameters NavigationParameters { get; private set; }

        /// <summary>
        /// Set in Prepare and read by ValidateBarcode for scanned barcodes, so scans must not be
        /// handled before Prepare has run.
        /// </summary>
        private List<string> _barcodesTypes;
        private int _totalBarcodes = 0;
        public override bool CanChangeBarcodeReadType => false;


        private string _pageTitle = "";

        public override string PageTitle
        {
            get
            {
                return _pageTitle;
            }

            protected set
            {
                if (_pageTitle != value)
                {
                    _pageTitle = value;
                    RaisePropertyChanged(() => PageTitle);
                }
            }
        }


        private string _subTitle = "";

        public string SubTitle
        {
            get
            {
                return _subTitle;
            }

            protected set
            {
                if (_subTitle != value)
                {
                    _subTitle = value;
                    RaisePropertyChanged(() => SubTitle);
                }
            }
        }


        /// <summary>
        /// Shown in SubTitle and used to enable the advance option. After Prepare it holds the
        /// caller's count until the next add or delete recounts Barcodes.
        /// </summary>
        public int TotalBarcodes
        {
            get
            {
                return _totalBarcodes;
            }

            protected set
            {
                if (_totalBarcodes != value)
                {
                    _totalBarcodes = value;
                    RaisePropertyChanged(() => TotalBarcodes);
                }
            }
        }


        private string _barcodeHint = "";

        public string BarcodeHint
        {
            get
            {
                return _barcodeHint;
            }

            protected set
            {
                if (_barcodeHint != value)
                {
                    _barcodeHint = value;
                    RaisePropertyChanged(() => BarcodeHint);
                }
            }
        }

        public bool SingleSelection => false;

        private string _barcodeNumber = string.Empty;
        public string BarcodeNumber
        {
            get
            {
                return _barcodeNumber;
            }

            set
            {
                if (_barcodeNumber != value)
                {
                    _barcodeNumber = value;
                    RaisePropertyChanged(() => BarcodeNumber);
                }
            }
        }

        private bool _barcodeValid = true;
        /// <summary>
        /// Starts true. ValidateBarcode sets it and AddBarcode reads it, and AddBarcode sets it
        /// back to false when a barcode is a repeat.
        /// </summary>
        public bool BarcodeValid
        {
            get
            {
                return _barcodeValid;
            }

            set
            {
                if (_barcodeValid != value)
                {
                    _barcodeValid = value;
                    RaisePropertyChanged(() => BarcodeValid);
                }
            }
        }


        private string _errorMessage;
        /// <summary>
        /// Set only when a typed entry fails ValidateBarcode, and never cleared there. AddBarcode
        /// resets it to null when it adds a barcode.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }

            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }


		private ObservableCollection<AnomalyBarcodes> _barcodes = new ObservableCollection<AnomalyBarcodes>();
		/// <summary>
		/// AddBarcode keeps one entry per service number by merging volume scans into the existing
		/// entry.
		/// </summary>
		public ObservableCollection<AnomalyBarcodes> Barcodes
        {
            get
            {
                return _barcodes;
            }

            set
            {
                if (_barcodes != value)
                {
                    _barcodes = value;
                    RaisePropertyChanged(() => Barcodes);
                }
            }
        }


        private ObservableCollection<AnomalyBarcodes> _selectedBarcodes = new ObservableCollection<AnomalyBarcodes>();

        /// <summary>
        /// RefreshContextOptions is declared with DependsOn on this property, so the
        /// delete-selected option can follow the selection.
        /// </summary>
        [PropagateCollectionChange]
        public ObservableCollection<AnomalyBarcodes> SelectedBarcodes
        {
            get
            {
                return _selectedBarcodes;
            }

            set
            {
                if (_selectedBarcodes != value)
                {
                    _selectedBarcodes = value;
                    RaisePropertyChanged(() => SelectedBarcodes);
                }
            }
        }

        private string _icon;

        public string Icon
        {
            get
            {
                return _icon;
            }

            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    RaisePropertyChanged(() => Icon);
                }
            }
        }

        private string _userEntryIcon;

        public string UserEntryIcon
        {
            get
            {
                return _userEntryIcon;
            }

            set
            {
                if (_userEntryIcon != value)
                {
                    _userEntryIcon = value;
                    RaisePropertyChanged(() => UserEntryIcon);
                }
            }
        }

        private ICommand _acceptBarcodeCommand;

        public ICommand AcceptBarcodeCommand => _acceptBarcodeCommand;


        /// <summary>
        /// Resolved from the IoC container on every access rather than cached.
        /// </summary>
        protected IBarcodeReadFeedback BarcodeReadFeedback => MvvmCross.Mvx.IoCProvider.Resolve<IBarcodeReadFeedback>();


        public AnomalyBarcodeListViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            // Typed entries arrive through this command; scanned ones arrive through
            // ProcessBarcodeReaderResultAsync.
            _acceptBarcodeCommand = new MvxCommand(OnAcceptBarcode);
        }
    


        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // Adds barcode toggle, advance, delete-selected and delete-all to the base options.
            // Their active state is set later, in UpdateAvailableContextCommands.
            IList<IOption> availableOptions = base.CreateProvidedContextCommands();

            availableOptions.Add(OPTION_BARCODE);
            availableOptions.Add(OPTION_ADVANCE);
            availableOptions.Add(new OptionExtended(Constants.OPTIONBASE_DELETESELECTED, TextSource.GetText(Constants.OPTIONBASE_DELETESELECTED.ResourceKey), ProcessOptionCommand));
            availableOptions.Add(new OptionExtended(Constants.OPTIONBASE_DELETEALL, TextSource.GetText(Constants.OPTIONBASE_DELETEALL.ResourceKey), ProcessOptionCommand));

            return availableOptions;
        }



        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
            // Options are active only while the options menu is hidden. Advance needs
            // TotalBarcodes above zero, delete-selected needs a non-empty selection, and
            // delete-all needs a non-empty list.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o => o.IsActive = !IsMenuOptionsVisible && TotalBarcodes > 0);
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_DELETESELECTED", o => o.IsActive = !IsMenuOptionsVisible && SelectedBarcodes.SafeCount() > 0);
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_DELETEALL", o => o.IsActive = !IsMenuOptionsVisible && Barcodes.SafeCount() > 0);
        }


        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                case "MENUITEMID_BARCODE":
                    BarcodeToggleCommand.Execute(null);
                    return true;

                case "MENUITEMID_DELETEALL":
                    // After any removal the count is recomputed before the menu refresh, because
                    // that refresh reads TotalBarcodes to enable advance.
                    Barcodes.Clear();
                    TotalBarcodes = Barcodes.Count();
                    RefreshContextOptions();
                    SubTitle = string.Format(@TextSource.GetText(@"Label_SubTitle_AnomalyBarcodeList"), TotalBarcodes);
                    return true;

                case "MENUITEMID_DELETESELECTED":
                    // The selected numbers are copied into a list first, so the loop runs over a
                    // fixed set while Barcodes shrinks. Each number removes the first entry
                    // carrying it.
                    foreach (var number in SelectedBarcodes.Select(s => s.Number).ToList())
					{
                        Barcodes.Remove(Barcodes.Where(s => s.Number == number).First());
					}
                    TotalBarcodes = Barcodes.Count();
                    RefreshContextOptions();
                    SubTitle = string.Format(@TextSource.GetText(@"Label_SubTitle_AnomalyBarcodeList"), TotalBarcodes);
                    return true;


                case "MENUITEMID_ADVANCE":
                    // Returns a copy of the current list as the navigation result.
                    await NavigationService.Close(this, Barcodes.ToList());
                    return true;

                default:
                    return await base.ProcessOptionAsync(selectedOptionId);
            }
        }

        /// <summary>
        /// Must run before any barcode is validated: the typed-entry path reads
        /// NavigationParameters and the scan path reads _barcodesTypes. Incoming items are rebuilt
        /// with Image set to this screen's Icon, while VolumesIds stays the same list object the
        /// caller passed.
        /// </summary>
        public void Prepare(AnomalyBarcodeListParameters navParameter)
        {
			NavigationParameters = navParameter;
            this.PageTitle = navParameter.Title;
            TotalBarcodes = navParameter.TotalBarcodes;
            // The subtitle uses the count passed in, not the number of barcodes, until the first
            // add or delete recounts.
            SubTitle = string.Format(@TextSource.GetText(@"Label_SubTitle_AnomalyBarcodeList"), navParameter.TotalBarcodes);
            UserEntryIcon = navParameter.UserEntryIcon;
            Icon = navParameter.Icon;
            BarcodeHint = navParameter.UserEntryHint;

            var barcodes = new List<AnomalyBarcodes>();

            if (navParameter.Barcodes != null)
            {
                navParameter.Barcodes.ForEach(b =>
                {
                    barcodes.Add(new AnomalyBarcodes
                    {
                        Number = b.Number,
                        Image = Icon,
                        VolumesDisplayValue = b.VolumesDisplayValue,
                        Volumes = b.Volumes,
                        VolumesIds = b.VolumesIds,
                        PickType = b.PickType,
                    });
                });
            }

            Barcodes = new ObservableCollection<AnomalyBarcodes>(barcodes);
            // With no types given, all three codes are allowed, so every Service, Volume and
            // Retour barcode passes scan validation.
            _barcodesTypes = navParameter.BarcodesTypes ?? new List<string> { "S12", "S19", "S22" };
        }

        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // AddBarcode is async void and is not awaited, so this refresh may run before it
            // finishes. AddBarcode refreshes the commands again at its end.
            ValidateBarcode(barcodeText, barcodeContext:true);
            AddBarcode(barcodeText, barcodeContext: true);
            await UpdateAvailableContextCommandsAsync();
        }


        /// <summary>
        /// Sets BarcodeValid for AddBarcode to read. Scans are checked by type against
        /// _barcodesTypes, and typed entries against the caller's pattern. showBeep only affects
        /// the typed path.
        /// </summary>
        private void ValidateBarcode(string barcode, bool barcodeContext, bool showBeep = true)
        {
            if (barcodeContext)
            {
                // Starts false, so a type whose code is not allowed, or any other type, is
                // rejected.
                BarcodeValid = false;
                ServiceBarcodeTypeEnum barcodeType = ServiceBarcodeLogic.Instance.GetBarcodeType(barcode);

                // Each type is accepted by its code in upper or lower case: S19 for Service, S22
                // for Volume, S12 for Retour. For example, with types S12 and S22, a Service
                // barcode stays invalid.
                if (barcodeType == ServiceBarcodeTypeEnum.Service && _barcodesTypes.Contains("S19"))
                {
                    BarcodeValid = true;
                }
                if (barcodeType == ServiceBarcodeTypeEnum.Service && _barcodesTypes.Contains("s19"))
                {
                    BarcodeValid = true;
                }

                if (barcodeType == ServiceBarcodeTypeEnum.Volume && _barcodesTypes.Contains("S22"))
                {
                    BarcodeValid = true;
                }
                if (barcodeType == ServiceBarcodeTypeEnum.Volume && _barcodesTypes.Contains("s22"))
                {
                    BarcodeValid = true;
                }

                if (barcodeType == ServiceBarcodeTypeEnum.Retour && _barcodesTypes.Contains("S12"))
                {
                    BarcodeValid = true;
                }
                if (barcodeType == ServiceBarcodeTypeEnum.Retour && _barcodesTypes.Contains("s12"))
                {
                    BarcodeValid = true;
                }

                if (!BarcodeValid)
                {
                    // The feedback and notification tasks are started here without being awaited.
                    BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
                    NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_InvalidBarcode"), NotificationModeEnum.Toast, "DEFAULT");

                }
            }
            else
            {
                // An empty or null entry counts as valid here. OnAcceptBarcode returns before
                // validating an empty entry, so only the silent check sees one.
                BarcodeValid = true;
                string str = NavigationParameters.UserEntryRegex.Replace(@"\u007C", "|");
                
                if (!barcode.IsNullOrEmpty())
                {
                    // Regex.IsMatch succeeds on a match anywhere in the text unless the pattern
                    // itself is anchored.
                    BarcodeValid = Regex.IsMatch(barcode, str);
                }

                if (!BarcodeValid)
                {

					if (showBeep)
					{
						BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Error);
						NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Label_MessageError_InvalidBarcode"), NotificationModeEnum.Toast, "DEFAULT");
					}

                    // ErrorMessage is set even when showBeep is false, so typing shows the error
                    // text without any sound.
                    ErrorMessage = TextSource.GetText("Label_MessageError_InvalidBarcode");
                }
            }
        }

		/// <summary>
		/// Declared with DependsOn for BarcodeNumber. It validates the typed text silently without
		/// adding anything, so BarcodeValid and ErrorMessage track the input.
		/// </summary>
		[DependsOn(nameof(BarcodeNumber))]
		private void OnBarcodeNumverChanged()
		{
			ValidateBarcode(BarcodeNumber, false,false);
		}
        /// <summary>
        /// Validates again, this time with sound, before adding, because the silent check never
        /// beeps.
        /// </summary>
        private void OnAcceptBarcode()
        {
            if (BarcodeNumber.IsNullOrEmpty())
                return;
            ValidateBarcode(BarcodeNumber, false);
            AddBarcode(BarcodeNumber, false);
        }

        /// <summary>
        /// Changes the list only when BarcodeValid is true, but it always recounts, rebuilds the
        /// subtitle and refreshes the commands. The service number is the merge key. Example for a
        /// service with 3 volumes: the first volume scan adds an entry shown as 1/3, a different
        /// second volume makes it 2/3, and scanning the same volume again is reported as repeated.
        /// </summary>
        private async void AddBarcode(string barcode,bool barcodeContext)
        {
            if (BarcodeValid == true)
            {
                var serviceNumber = ServiceBarcodeLogic.Instance.GetServiceNumber(barcode);
                var barcodeType = ServiceBarcodeLogic.Instance.GetBarcodeType(barcode);
                var service = await AllServices.Instance;
                var serviceModel = service.GetService(serviceNumber);

                string totalVolumes;
                // The null-conditional check sends an unknown service, or one with zero volumes,
                // to the "?" total, giving for example 1/?.
                if (serviceModel?.NumberOfVolumes > 0)
                {
                    int numberOfVolumes = serviceModel.NumberOfVolumes;
                    totalVolumes = numberOfVolumes.ToString();
                }
                else
                {
                    totalVolumes = "?";
				}

                if (Barcodes.Any(a => a.Number == serviceNumber))
				{
                    AnomalyBarcodes b = Barcodes.First(a => a.Number == serviceNumber);

					if (barcodeType == ServiceBarcodeTypeEnum.Volume)
					{
                        String numVol = ServiceBarcodeLogic.Instance.GetVolumes(barcode);
                        // Entries copied in by Prepare may have no VolumesIds, so the list is
                        // created on first use.
                        if (b != null && b.VolumesIds == null)
                            b.VolumesIds = new List<string>();
						// Volume ids are compared as strings. Adding to the existing list raises
						// no change for VolumesIds; only Volumes and VolumesDisplayValue notify.
						if (b != null && !b.VolumesIds.Contains(numVol))
						{
                            b.VolumesIds.Add(numVol);
                            b.Volumes++;
                            b.VolumesDisplayValue = string.Format("{0}/{1}", b.Volumes, totalVolumes);
                            await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Success);
                            await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Common_Notification_BarcodeCorrect"), NotificationModeEnum.Toast, "DEFAULT");
                            ErrorMessage = null;
                        }
                        else
						{
                            await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Fail);
                            await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Common_Notification_RepeatedBarcode"), NotificationModeEnum.Toast, "DEFAULT");
                            // A rejected read leaves the list unchanged, and the flag records the
                            // rejection.
                            BarcodeValid = false;
                        }
					}
					else
					{
                        // A non-volume barcode for a service that is already listed is always
                        // treated as a repeat.
                        await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Fail);
                        await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Common_Notification_RepeatedBarcode"), NotificationModeEnum.Toast, "DEFAULT");
                        BarcodeValid = false;
                    }
				}
				else
				{
					if (barcodeType == ServiceBarcodeTypeEnum.Volume)
					{
                        String numVol = ServiceBarcodeLogic.Instance.GetVolumes(barcode);
                        AnomalyBarcodes newAnomalyBarcode = new AnomalyBarcodes
                        {
                            Number = serviceNumber,
                            Image = Icon,
                            Volumes = 1,
                            VolumesDisplayValue = string.Format("1/{0}", totalVolumes),
							VolumesIds = new List<string>(),
							PickType = (barcodeContext? ServicePickTypeEnum.BarcodeContext : ServicePickTypeEnum.Manual),
                        };
                        newAnomalyBarcode.VolumesIds.Add(numVol);
                        Barcodes.Add(newAnomalyBarcode);
                        await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Success);
                        await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Common_Notification_BarcodeCorrect"), NotificationModeEnum.Toast, "DEFAULT");
                        ErrorMessage = null;
                    }
					else
					{
                        // Non-volume barcodes add an entry with no volume count and no VolumesIds.
                        Barcodes.Add(new AnomalyBarcodes
                        {
                            Number = serviceNumber,
                            Image = Icon,
                            VolumesDisplayValue = "",
                            PickType = (barcodeContext ? ServicePickTypeEnum.BarcodeContext : ServicePickTypeEnum.Manual),

                        });
                    }
                    await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.Success);
                    ErrorMessage = null;
				}
            }

            // The recount runs even when the barcode was rejected, so the subtitle and menu always
            // match the list.
            TotalBarcodes = Barcodes.Count();
            SubTitle = string.Format(@TextSource.GetText(@"Label_SubTitle_AnomalyBarcodeList"), TotalBarcodes);
            await UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// Declared with DependsOn for SelectedBarcodes. The refresh task is started but not
        /// awaited.
        /// </summary>
        [DependsOn(nameof(SelectedBarcodes))]
        private void RefreshContextOptions()
        {
            UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// Back throws away everything gathered: the list is cleared and the screen closes with an
        /// empty list instead of the scanned barcodes. The close task is not awaited.
        /// </summary>
        protected override void OnBack()
        {
            base.OnBack();
            if (Barcodes.Count() > 0)
            {
                Barcodes.Clear();
            }
            TotalBarcodes = Barcodes.Count();
            SubTitle = string.Format(@TextSource.GetText(@"Label_SubTitle_AnomalyBarcodeList"), TotalBarcodes);
            NavigationService.Close(this, new List<AnomalyBarcodes>());
        }
    }
}
