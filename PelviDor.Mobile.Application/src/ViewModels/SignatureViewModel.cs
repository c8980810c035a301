/*
 * Drives the signature capture screen for the current courier execution. Prepare copies navigation
 * flags, and Initialize uses them to set up the typed presentation and build one
 * SignatureTypeViewModel page per available signature, then selects the first page. Menu options
 * lead either to presentation calls (accept changes, submit, clear) or to navigation, and the
 * submit result returned by the presentation picks the next screen in OnSubmitResultAsync. On a
 * process restore, SaveStateToBundle writes the selected signer's fields as strings,
 * ReloadFromBundle reads them into private fields, and Initialize applies them once the pages
 * exist. A Citibox submit result either opens a volume selection screen or deposits the parcel
 * directly.
 */
using PelviDor.Mobile.Application.Core;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services.Analytics;
using PelviDor.Mobile.Application.Core.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Assistants;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Signatures;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Signature;
using JalvaNex.Libraries.Core;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Factory.Services;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Application.Core.Services;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems;
using Newtonsoft.Json;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Application.Core.ViewModels.Citibox;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class SignatureViewModel : CourierBaseViewModel, IExecutionViewModel, IMvxViewModel<SignatureParameters>
    {
        #region Constants

        /// <summary>
        /// Set to true when state is saved, and read back on restore. Initialize checks it after
        /// the pages are built so restored values are applied only once, and then clears it.
        /// </summary>
        private bool _savedDataToBundle = false;
        /// <summary>
        /// Profile parameter loaded in Initialize. The correct-geolocated-address option is active
        /// only when this is true and at least one service has a GPS location.
        /// </summary>
        private bool _allowViewFixGeolocatedAddresses;

        protected override PresentationBase Presentation => PresentationContainer.Signature;

        /// <summary>
        /// Uses an "as" cast, so this is null unless Presentation is a
        /// ServiceSignaturesPresentation. Most members below dereference it without a null check.
        /// </summary>
        protected ServiceSignaturesPresentation TypedPresentation => Presentation as ServiceSignaturesPresentation;

        /// <summary>
        /// Bound list of signature pages. Initialize replaces the whole instance, and the setter
        /// raises a change only when a different instance is assigned.
        /// </summary>
        public ObservableCollection<SignatureTypeViewModel> SignatureTypes
        {
            get => _signatureTypes;
            private set
            {
                if (_signatureTypes != value)
                {
                    _signatureTypes = value;
                    RaisePropertyChanged(() => SignatureTypes);
                }
            }
        }

        SignatureTypeViewModel _selectedSignatureType;
        /// <summary>
        /// The page the user is on. Assigning a different page raises the change and records a view
        /// switch in analytics under the new capture type's name. Through DependsOn it also
        /// triggers OnCurrentPageChanged and CurrentPageTitle.
        /// </summary>
        public SignatureTypeViewModel SelectedSignatureType
        {
            get => _selectedSignatureType;
            set
            {
                if (_selectedSignatureType != value)
                {
                    _selectedSignatureType = value;
                    RaisePropertyChanged(() => SelectedSignatureType);

                    // Loguem que hem canviat de pàgina.
                    LogChangePageAsync();
                }
            }
        }

        int _selectedSignatureTypeIndex;
        /// <summary>
        /// Kept apart from SelectedSignatureType. It is saved to the bundle as text and set again
        /// by LoadDataSavedInBundle.
        /// </summary>
        public int SelectedSignatureTypeIndex
        {
            get => _selectedSignatureTypeIndex;
            set
            {
                if (_selectedSignatureTypeIndex != value)
                {
                    _selectedSignatureTypeIndex = value;
                    RaisePropertyChanged(() => SelectedSignatureTypeIndex);
                }
            }
        }

        /// <summary>
        /// Restore buffers filled by ReloadFromBundle and applied to the selected page by
        /// LoadDataSavedInBundle. An empty string means nothing was saved for that field.
        /// </summary>
        private string _signerName = "";
        private string _signerId = "";
        private string _selectedSignerTypeId = "";
        private string _selectedSignerIdType = "";
        private string _notes = "";
        private string _selectedAfterDniInstructions = "";
        /// <summary>
        /// Parsed with Convert.ToInt32 on restore. A null value, left by TryGetValue when the key
        /// is missing, converts to 0.
        /// </summary>
        private string _lastSelectedSignatureTypeIndex = "";
        private string _email = "";
        private string _selectedPointCorner = "";
        /// <summary>
        /// Written by AdvanceToCitiboxAsync before SetAffectedVolumesAsync reads it, so those two
        /// methods share it in that order.
        /// </summary>
        private string _trackingNumber = "";
        private ObservableCollection<SignatureTypeViewModel> _signatureTypes = new ObservableCollection<SignatureTypeViewModel>();

        /// <summary>
        /// Recomputed when the selection changes. It is empty when no page is selected, and the
        /// cast reaches the base ViewModel's PageTitle.
        /// </summary>
        [DependsOn(nameof(SelectedSignatureType))]
        public string CurrentPageTitle => SelectedSignatureType != null ? ((JalvaNex.Libraries.Core.ViewModels.ViewModel)SelectedSignatureType).PageTitle : "";

        protected string IncidentName { get; set; } = "";

        /// <summary>
        /// Builds a new list on every read by appending each page's Instructions in page order.
        /// OnBack hands this full set to AcceptChangesAsync.
        /// </summary>
        protected List<CheckListItemModel> AllInstructions
        {
            get
            {
                var allInstructions = new List<CheckListItemModel>();
                SignatureTypes.SafeForEach(s => { allInstructions.AddRange(s.Instructions); });

                return allInstructions;
            }
        }

        protected bool ExecutionHasReturnsToPick { get; set; }
        protected bool ExecutionHasPostCheckList { get; set; }
        protected bool CalledFromIncidentAssign { get; set; }
        protected bool AllowSignature { get; set; }
        protected bool AllowStampPhoto { get; set; }

        /// <summary>
        /// True when confirming this screen leads to a further step: returns to pick, a post
        /// checklist, or a return to incident assignment. The advance option's icon and text follow
        /// it.
        /// </summary>
        protected bool AdvanceIsNotFinal => ExecutionHasPostCheckList || ExecutionHasReturnsToPick || CalledFromIncidentAssign;

        #endregion

        #region Constructors

        public SignatureViewModel(IServicesFacade servicesFacade) : base(servicesFacade) { }

        #endregion

        #region Protected Methods

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so these flags are set in time for
        /// TypedPresentation.InitializeAsync. A restore can later overwrite
        /// CalledFromIncidentAssign and IncidentName from the bundle.
        /// </summary>
        public void Prepare(SignatureParameters parameter)
        {
            Mode = parameter.SignatureViewNavigation.Mode;
            CalledFromIncidentAssign = parameter.SignatureViewNavigation.CalledFromIncidentAssign;
            IncidentName = parameter.SignatureViewNavigation.IncidentName;
            AllowSignature = parameter.SignatureViewNavigation.AllowSignature;
            AllowStampPhoto = parameter.SignatureViewNavigation.AllowStampPhoto;

            DisplayRotated = true;
        }

        /// <summary>
        /// The order matters. The presentation must be initialized before AvailableSignatures is
        /// read, and the return and checklist flags must be loaded before the menu uses
        /// AdvanceIsNotFinal.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            _allowViewFixGeolocatedAddresses = await (await ProfileParametersFactory.LoadAndGetInstanceAsync()).GetParamValueAsync(ProfileParameterEnum.AllowViewFixGeolocatedAddresses);

            // Inicialitzem les diferents signatures que tenim.
            await TypedPresentation.InitializeAsync(false, CalledFromIncidentAssign, IncidentName, AllowSignature, AllowStampPhoto);
            // A null value here is only logged, for diagnosis.
            if (TypedPresentation.AvailableSignatures == null)
            {
                await LoggingManager.Instance.InfoAsync("SignatureViewModel.InitializeSignatures: AvailableSignatures is null");
            }

            // Cached once per screen. Both the advance option and the analytics option id read
            // these values.
            ExecutionHasReturnsToPick = await CurrentExecution.Instance.Execution.HasReturnsToPickAsync(ServiceReturnTypesFactory);
            ExecutionHasPostCheckList = await CurrentExecution.Instance.Assistant.HasAssistantAsync(Mobile.Business.Entities.Operation.Assistants.ScreenEnum.PostCheckList);

            //Obtenir les expresions habituals de la ruta
            var expressions = await CurrentExecution.Instance.GetUsualExpressionsAsync();
            // Creates one page per dictionary value, in enumeration order. Each page gets this
            // view model as its parent, together with the route's usual expressions and the
            // incident flag.
            var signaturesVM = new ObservableCollection<SignatureTypeViewModel>(TypedPresentation.AvailableSignatures.Select(s =>
            {
                return new SignatureTypeViewModel(this, s.Value, expressions, CalledFromIncidentAssign);
            }));

            // Comprovem si tenim els camps obligatoris (codi punt i direcció del punt) informats, si no és el cas,
            // avisem a l'usuari que els ha d'informar en la pestanya de repartidor
            var (hasPointCorner, noPointCornerMessage) = CurrentExecution.Instance.HasPointCorners();
            // Missing point code or address only produces an info notification, and initialization
            // carries on.
            if (!hasPointCorner)
                await NotificationManager.PublishInfoNotificationAsync(noPointCornerMessage);

            // Bound properties are assigned on the main thread. The restore runs after the first
            // page is selected because LoadDataSavedInBundle writes into SelectedSignatureType.
            InvokeOnMainThread(() =>
            {
                SignatureTypes = signaturesVM;
                SelectedSignatureType = SignatureTypes.FirstOrDefault();

                if (_savedDataToBundle)
                {
                    LoadDataSavedInBundle();
                    _savedDataToBundle = false;
                }
            }, true);
        }

        /// <summary>
        /// Runs before the base handling. When no service's parent is a delivery type (for example,
        /// two pickups), the picking text is shown; if any service is a delivery, the delivery text
        /// is shown.
        /// </summary>
        protected override async Task OnViewShownAsync()
        {
            if (await CurrentExecution.Instance.MustValidateFiscalIdAsync())
            {
                var message =
                    !CurrentExecution.Instance.Execution.ServicesExecution.Values.Any(a => a.Parent.IsDeliveryType())
                    ? TextSource.GetText("Message_Info_SignatureValidateFiscalIdPicking")
                    : TextSource.GetText("Message_Info_SignatureValidateFiscalIdDelivery");

                await NotificationManager.PublishInfoNotificationAsync(message);
            }

            await base.OnViewShownAsync();
        }

        /// <summary>
        /// Copies the restored buffers into the selected page's signer, notes, instructions and
        /// point corner. The section variable records which step was running so the error log names
        /// it, and the exception is rethrown. This method is async void and is called without
        /// awaiting.
        /// </summary>
        private async void LoadDataSavedInBundle()
        {
            string section = "";
            try
            {
                // The saved index is used only when it is non-empty and not greater than the page
                // count. For example, a saved "1" with two pages sets the index to 1.
                if (_lastSelectedSignatureTypeIndex != string.Empty && SignatureTypes != null && SignatureTypes.Count() >= Convert.ToInt32(_lastSelectedSignatureTypeIndex))
                {
                    SelectedSignatureTypeIndex = Convert.ToInt32(_lastSelectedSignatureTypeIndex);
                }

                section = "SignerName";
                // All further restores need a selected page with a signer. Name, email and id are
                // overwritten even when the saved values are empty.
                if (SelectedSignatureType != null && SelectedSignatureType.SignatureType != null && SelectedSignatureType.SignatureType.Signer != null)
                {
                    SelectedSignatureType.SignatureType.Signer.Name = _signerName;
                    SelectedSignatureType.SignatureType.Signer.Email = _email;

                    section = "SignerId";
                    SelectedSignatureType.SignatureType.Signer.SignerId = _signerId;

                    if (SelectedSignatureType.SignatureType.Signer.SignerTypes != null)
                    {
                        section = "SelectedSignerType";
                        // Signer type and id type are matched by Id against the saved strings. If
                        // no item matches, the page keeps its current selection.
                        var foundSignerType = SelectedSignatureType.SignatureType.Signer.SignerTypes.FirstOrDefault(a => a.Id == _selectedSignerTypeId);
                        if (foundSignerType != null)
                        {
                            SelectedSignatureType.SignatureType.Signer.SelectedSignerType = foundSignerType;
                        }
                    }

                    section = "SelectedSignerIdType";
                    if (SelectedSignatureType.SignatureType.Signer.SignerIdTypes != null)
                    {
                        var foundIdType = SelectedSignatureType.SignatureType.Signer.SignerIdTypes.FirstOrDefault(a => a.Id == _selectedSignerIdType);
                        if (foundIdType != null)
                        {
                            SelectedSignatureType.SignatureType.Signer.SelectedSignerIdType = foundIdType;
                        }
                    }

                    section = "Notes";
                    SelectedSignatureType.Notes = _notes;

                    section = "AfterDniInstructions";
                    if (SelectedSignatureType.AfterDniInstructions != null)
                    {
                        // The saved form ends with a comma, such as "3,7,", which splits into "3",
                        // "7" and "". Instructions whose Id text is in that list are marked
                        // selected, and the rest are left as they are.
                        var afterDniInstructions = _selectedAfterDniInstructions.Split(',');

                        foreach (var itemInstruction in SelectedSignatureType.AfterDniInstructions)
                        {
                            if (afterDniInstructions.ToList().Contains(itemInstruction.Id.ToString()))
                            {
                                itemInstruction.IsSelected = true;
                            }
                        }
                    }
                    // The point corner is restored only when its id matches an entry in
                    // PointCorners. A null list skips the lookup.
                    var s = SelectedSignatureType.SignatureType.PointCorners?.FirstOrDefault(p => p.Id == _selectedPointCorner);
                    if (s != null)
                        SelectedSignatureType.SignatureType.SelectedPointCorner = s;
                }
            }
            catch (Exception exception)
            {
                await LoggingManager.Instance.ErrorAsync(exception, $"SignatureViewModel.Initialize ({section})");
                throw;
            }
        }

        /// <summary>
        /// The advance option starts inactive, and UpdateAvailableContextCommands enables it once a
        /// submit is possible.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var options = base.CreateProvidedContextCommands();

            AddBarcodeMenuOption(options);

            // Afegim l'opció del menú de fer fotos.
            options.Add(OPTION_ADDPHOTOS);

            // Afegim l'opció del menú "Confirmar entega"
            OPTION_ADVANCE.IsActive = false;
            OPTION_ADVANCE.SetVisibleOnMenuHidden = false;
            options.Add(OPTION_ADVANCE);

            options.Add(new OptionExtended(Constants.OPTIONBASE_CORRECTGELOCATEDDIRECTION,
                               TextSource.GetText(Constants.OPTIONBASE_CORRECTGELOCATEDDIRECTION.ResourceKey),
                               ProcessOptionCommand));

            return options;
        }

        /// <summary>
        /// The SIL check runs after the AdvanceIsNotFinal icon is set, so SIL always shows the
        /// forward icon. On a final step with SIL, the icon is forward but the text is still
        /// Accept.
        /// </summary>
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o => { o.ImageId = AdvanceIsNotFinal ? "ic_action_forward" : "ic_action_accept"; });
            if (SelectedSignatureType?.SignatureType?.SignatureType == SignatureCaptureTypeEnum.SIL)
            {
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o => { o.ImageId = "ic_action_forward"; });
            }

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o => { o.Text = AdvanceIsNotFinal ? TextSource.GetText("Common_Continue") : TextSource.GetText("Common_Accept"); });

            if (SelectedSignatureType != null)
            {
                // Advance is active only while the menu options are hidden and the presentation
                // accepts the selected page's instructions. With no selected page, IsActive keeps
                // its earlier value.
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o => { o.IsActive = !IsMenuOptionsVisible && TypedPresentation.CanSubmit(SelectedSignatureType.Instructions); });
            }

            #region Geolocation

            // The label is singular when there is exactly one service and plural otherwise.
            var hasServicesWiGpsLocation = CurrentExecution.Instance.Execution.ServicesExecution.Any(a => a.Value.Parent.HasGpsLocation);
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CORRECTGEOLOCATEDDIRECTION",
                          o =>
                          {
                              o.Text = CurrentExecution.Instance.Execution.ServicesExecution.Values.SafeCount() == 1 ?
                              TextSource.GetText("Label_Item_CorrectGelocatedAddresse") :
                              TextSource.GetText("Label_item_CorrectGeolocatedAdresses");
                          });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CORRECTGEOLOCATEDDIRECTION",
                          o => { o.IsActive = hasServicesWiGpsLocation && _allowViewFixGeolocatedAddresses; });


            #endregion
        }

        /// <summary>
        /// Returns true for every id, including ids that none of the cases match.
        /// </summary>
        public async override Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                case "MENUITEMID_BARCODE":
                    BarcodeToggleCommand.Execute();
                    break;

                case "MENUITEMID_ADDPHOTOS":
                    {
                        // Changes are accepted before leaving, so the presentation keeps what was
                        // entered when the photo screen opens.
                        await TypedPresentation.AcceptChangesAsync();
                        await NavigateAsync<PhotoFreeCaptureViewModel, PhotoFreeCaptureParameters>(new PhotoFreeCaptureParameters { Mode = Mode });
                        break;
                    }
                case "MENUITEMID_ADVANCE":
                    {
                        // Submits the selected page's instructions through the base
                        // TrySubmitAsync. The outcome comes back through OnSubmitResultAsync.
                        await TrySubmitAsync(TypedPresentation.Context, () => TypedPresentation.TrySubmitAsync(SelectedSignatureType.Instructions));
                        break;
                    }
                case "MENUITEMID_CORRECTGEOLOCATEDDIRECTION":
                    {
                        ShowCorrectDirections();
                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// A QR code is passed to the selected page's ProcessBarcode. Any other non-empty code has
        /// the service number taken from the barcode appended to Notes. Both paths assume a page is
        /// selected.
        /// </summary>
        protected override Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            if (symbology == SymbologyEnum.QRCODE)
            {
                SelectedSignatureType.SignatureType.ProcessBarcode(barcodeText);

                return Task.FromResult(true);
            }

            if (barcodeText.IsNullOrEmpty() is false)
                SelectedSignatureType.Notes += GetServiceNumberFromBarcode(barcodeText);

            return Task.FromResult(true);
        }

        /// <summary>
        /// When opened from incident assignment, the screen closes its context without accepting
        /// changes. Otherwise every page's instructions are accepted before the base back handling
        /// runs.
        /// </summary>
        protected override void OnBack()
        {
            if (CalledFromIncidentAssign)
            {
                CloseAndRemoveContext(this);
                return;
            }

            if (CalledFromIncidentAssign is false)
                TypedPresentation.AcceptChangesAsync(AllInstructions);

            base.OnBack();
        }

        /// <summary>
        /// Runs after the base handling. Completed shows the presentation's message on the main
        /// screen, while Successful shows the generic success text. ReturnPicking, Confirmation and
        /// ExecutionPostCheckList open those steps. CloseIvoBeforeBack closes this context and then
        /// publishes a delayed refresh of the Proof detail item. Any other result causes no
        /// navigation here.
        /// </summary>
        protected override async Task OnSubmitResultAsync(Presentation.Logic.Common.Notifications.NotificationSubmitMessage submitMessage)
        {
            await base.OnSubmitResultAsync(submitMessage);

            switch (submitMessage.Result)
            {
                case SubmitResultEnum.Completed:
                    await NavigateAsync<MainViewModel, MainParameters>(new MainParameters
                    {
                        NavigationParameters = new MainViewModelNavigationParameters
                        {
                            Mode = Mode,
                            MessageToShow = submitMessage.Message,
                        }
                    });
                    break;
                case SubmitResultEnum.ErrorMissingFiles:
                    await OnSubmiteErrorMissingFilesAsync(submitMessage.Message);
                    break;
                case SubmitResultEnum.Successful:
                    {
                        await NavigateAsync<MainViewModel, MainParameters>(new MainParameters
                        {
                            NavigationParameters = new MainViewModelNavigationParameters
                            {
                                Mode = Mode,
                                MessageToShow = TextSource.GetText("Message_Success_OperationCompleted"),
                            }
                        });

                        break;
                    }
                case SubmitResultEnum.ReturnPicking:
                    await NavigateAsync<ReturnPickingsViewModel, ReturnPickingsParameters>(new ReturnPickingsParameters { Mode = Mode });
                    return;
                case SubmitResultEnum.Confirmation:
                    await NavigateAsync<ServicesConfirmationViewModel, ServicesConfirmationParameters>(new ServicesConfirmationParameters { Mode = Mode });
                    return;
                case SubmitResultEnum.ExecutionPostCheckList:
                    await NavigateAsync<PostCheckListViewModel, PostCheckListParameters>(new PostCheckListParameters { Mode = Mode });
                    return;
                case SubmitResultEnum.CloseIvoBeforeBack:
                    CloseAndRemoveContext(this);
                    await NotificationManager.DelayedPublishAsync(new NotificationDetailItemRefreshMessage(this, ALVIVODetailItemTypeEnum.Proof));
                    return;
                case SubmitResultEnum.CitiboxAssign:
                    await AdvanceToCitiboxAsync();
                    break;
            }
        }

        /// <summary>
        /// Raised by name because bindings observe a SignatureStream property that is not declared
        /// in this class.
        /// </summary>
        public void RaiseSignatureStreamPropertyChanged()
        {
            RaisePropertyChanged("SignatureStream");
        }

        /// <summary>
        /// After one capture type takes a photo, every other page refreshes its stream. The menu is
        /// then re-evaluated so advance can become active.
        /// </summary>
        internal async Task OnSignatureTypePhotoTakenAsync(SignatureCaptureTypeEnum signatureType)
        {
            foreach (var s in SignatureTypes)
            {
                if (s.SignatureType.SignatureType != signatureType)
                {
                    s.RaiseSignatureStreamPropertyChanged();
                }
            }

            await UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// The presentation clears the current signature first, then all pages refresh their stream
        /// and the menu is recomputed.
        /// </summary>
        public void ClearSignature()
        {
            TypedPresentation.ClearCurrentSignature();

            foreach (var s in SignatureTypes)
            {
                s.RaiseSignatureStreamPropertyChanged();
            }

            UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// Runs when SelectedSignatureType changes. The presentation is told the active capture
        /// type before the menu is recomputed, because CanSubmit reads the presentation state.
        /// </summary>
        [DependsOn(nameof(SelectedSignatureType))]
        private async Task OnCurrentPageChanged()
        {
            if (SelectedSignatureType != null)
            {
                await TypedPresentation.ChangeSignatureTypeAsync(SelectedSignatureType.SignatureType.SignatureType);
            }

            await UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// The keys match those read in ReloadFromBundle. _savedDataToBundle is set before it is
        /// written, so the saved flag is always "True". Signer keys are written only when a signer
        /// exists, and a missing key reads back as an empty string.
        /// </summary>
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            _savedDataToBundle = true;
            if (SelectedSignatureType != null && SelectedSignatureType.SignatureType != null && SelectedSignatureType.SignatureType.Signer != null)
            {
                bundle.Data.Add("LastSelectedSignatureType", SelectedSignatureTypeIndex.ToString());
                bundle.Data.Add("SignerName", SelectedSignatureType.SignatureType.Signer.Name ?? "");
                bundle.Data.Add("SignerId", SelectedSignatureType.SignatureType.Signer.SignerId ?? "");
                bundle.Data.Add("Notes", SelectedSignatureType.Notes ?? "");
                bundle.Data.Add("email", SelectedSignatureType.SignatureType.Signer.Email ?? "");
                if (SelectedSignatureType.SignatureType.Signer.SelectedSignerType != null)
                {
                    bundle.Data.Add("SelectedSignerTypeId", SelectedSignatureType.SignatureType.Signer.SelectedSignerType.Id ?? "");
                }
                if (SelectedSignatureType.SignatureType.Signer.SelectedSignerIdType != null)
                {
                    bundle.Data.Add("SelectedSignerIdType", SelectedSignatureType.SignatureType.Signer.SelectedSignerIdType.Id.ToString() ?? "");
                }
                // The point corner is saved only when the list is non-empty and the selected id is
                // non-empty.
                if (SelectedSignatureType.SignatureType.PointCorners.Any() && SelectedSignatureType.SignatureType.SelectedPointCorner?.Id.IsNullOrEmpty() == false)
                {
                    bundle.Data.Add("SelectedPointCorner", SelectedSignatureType.SignatureType.SelectedPointCorner.Id.ToString());
                }
            }
            bundle.Data.Add("SavedDataToBundle", _savedDataToBundle.ToString());

            var afterDniInstructions = new List<int>();
            if (SelectedSignatureType != null && SelectedSignatureType.AfterDniInstructions != null)
            {
                // Only the ids of selected after-ID instructions are saved. For example, ids 3 and
                // 7 become "3,7," in the loop below.
                afterDniInstructions = (
                    from instruction in SelectedSignatureType.AfterDniInstructions
                    where instruction.IsSelected
                    select instruction.Id).ToList();
            }

            var instructionsSelected = "";
            foreach (var item in afterDniInstructions)
            {
                instructionsSelected += $"{item},";
            }

            bundle.Data.Add("SelectedAfterDniInstructions", instructionsSelected);

            bundle.Data.Add("CalledFromIncidentAssign", CalledFromIncidentAssign.ToString());
            bundle.Data.Add("IncidentName", IncidentName);

            base.SaveStateToBundle(bundle);
        }

        /// <summary>
        /// GetValue supplies defaults for missing keys, so a bundle without signer data restores
        /// empty strings and false. The index is read through TryGetValue inside a try block, and
        /// an error is only traced.
        /// </summary>
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            _savedDataToBundle = state.GetValue("SavedDataToBundle", false);

            try
            {
                state.Data.TryGetValue("LastSelectedSignatureType", out _lastSelectedSignatureTypeIndex);
            }
            catch (Exception e) { PelviDorCoreLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Trace, () => $"Error  {e.Message} "); }

            _signerName = state.GetValue("SignerName", "");
            _savedDataToBundle = state.GetValue("SavedDataToBundle", false);
            _signerId = state.GetValue("SignerId", "");
            _selectedSignerTypeId = state.GetValue("SelectedSignerTypeId", "");
            _selectedSignerIdType = state.GetValue("SelectedSignerIdType", "");
            _notes = state.GetValue("Notes", "");
            _selectedAfterDniInstructions = state.GetValue("SelectedAfterDniInstructions", "");
            _email = state.GetValue("email", "");
            _selectedPointCorner = state.GetValue("SelectedPointCorner", "");
            CalledFromIncidentAssign = state.GetValue("CalledFromIncidentAssign", false);
            IncidentName = state.GetValue("IncidentName", "");

            base.ReloadFromBundle(state);
        }



        /// <summary>
        /// Logs the page switch using the capture type name from GetViewNameForAnalyticsAsync.
        /// </summary>
        private async Task LogChangePageAsync()
        {
            await AnalyticsManager.ViewSwitchedAsync(this, await GetViewNameForAnalyticsAsync());
        }

        /// <summary>
        /// The analytics view name is the capture type enum's text, or empty when there is no
        /// selection or signature type.
        /// </summary>
        protected override Task<string> GetViewNameForAnalyticsAsync()
        {
            if (SelectedSignatureType == null || SelectedSignatureType.SignatureType == null)
            {
                return Task.FromResult("");
            }

            return Task.FromResult(SelectedSignatureType.SignatureType.SignatureType.ToString());
        }

        /// <summary>
        /// Advance is reported as MENUITEMID_CONFIRM only when there are neither returns to pick
        /// nor a post checklist. Every other option uses the base id.
        /// </summary>
        protected override Task<string> GetOptionIdForAnalyticsAsync(string selectedOption)
        {
            if (selectedOption == "MENUITEMID_ADVANCE")
            {
                if (!ExecutionHasReturnsToPick && !ExecutionHasPostCheckList)
                {
                    return Task.FromResult("MENUITEMID_CONFIRM");
                }
            }

            return base.GetOptionIdForAnalyticsAsync(selectedOption);
        }

        /// <summary>
        /// Sets DisplayRotated through PelviDorViewModel rather than on this instance.
        /// </summary>
        public void SetDisplayRotatedValue(bool rotated)
        {
            PelviDorViewModel.DisplayRotated = rotated;
        }

        /// <summary>
        /// Serializes the numbers of services that have a GPS location into a JSON list. That list
        /// is passed to the correction screen, marked as opened from the signature screen.
        /// </summary>
        private void ShowCorrectDirections()
        {
            var servicesIds = CurrentExecution.Instance.Execution.ServicesExecution.Where(a => a.Value.Parent.HasGpsLocation).Select(a => a.Value.Parent.Number);
            var servicesList = JsonConverter.SerializeObject(servicesIds);
            NavigateAsync<CorrectDirectionsViewModel, CorrectDirectionsParameters>(new CorrectDirectionsParameters
            {
                ServicesIds = servicesList,
                NavigateFromSignature = true
            });
        }

        /// <summary>
        /// Only the first service is used. The volume screen opens when it processed more than one
        /// volume, or when it is not a ReturnBullet pick and has no 22-digit barcode. Otherwise the
        /// parcel is deposited directly. The selected page must hold a CitiboxSignatureType, or the
        /// casts throw.
        /// </summary>
        private async Task AdvanceToCitiboxAsync()
        {
            _trackingNumber = CurrentExecution.Instance.Execution.ServicesExecution.Values.First()?.ServiceNumber;

            if (CurrentExecution.Instance.Execution.ServicesExecution.First().Value.VolumesProcessed > 1)
            {
                await SetAffectedVolumesAsync();
                return;
            }

            if (CurrentExecution.Instance.Execution.ServicesExecution.First().Value.PickType != ServicePickTypeEnum.ReturnBullet)
            {
                if (!CurrentExecution.Instance.ExisteAny22DigitsBarcodeForService(CurrentExecution.Instance.Execution.ServicesExecution.First().Value.ServiceNumber))
                {
                    await SetAffectedVolumesAsync();
                    return;
                }
            }

            var barCode = "";
            if (CurrentExecution.Instance.Execution.ServicesExecution.First().Value.Volumes.SafeCount() > 0)
            {
                // When volumes exist, the tracking number is combined with the first volume number
                // padded to three digits, so volume 7 gives "007".
                _trackingNumber = GetServiceNumberWithBarcodeId(
                    _trackingNumber,
                    $"{CurrentExecution.Instance.Execution.ServicesExecution.First().Value.Volumes.First().Number:000}");
            }

            var citiboxSignatureType = (CitiboxSignatureType)SelectedSignatureType.SignatureType;

            await DepositSimpleParcelAsync(
                _trackingNumber,
                ((CitiboxSignatureType)SelectedSignatureType.SignatureType).LabelCode,
                GetCitiboxPhoneNumer(),
                SelectedSignatureType.Notes,
                citiboxSignatureType.PickType,
                SelectedSignatureType.SignatureType.SubTitle,
                false,
                barCode);
        }

        /// <summary>
        /// After the navigation call returns, the same Citibox data is stored on CurrentExecution
        /// through SetCourierInfo.
        /// </summary>
        private async Task SetAffectedVolumesAsync()
        {
            var citiboxSignatureType = (CitiboxSignatureType)SelectedSignatureType.SignatureType;
            var phoneNumber = GetCitiboxPhoneNumer();

            await NavigateAsync<AffectedVolumesViewModel, AffectedVolumesParameters>(new AffectedVolumesParameters
            {
                TrackingNumber = _trackingNumber,
                LabelCode = citiboxSignatureType.LabelCode,
                PhoneNumber = GetCitiboxPhoneNumer(),
                Notes = SelectedSignatureType.Notes,
                PickType = citiboxSignatureType.PickType,
                SubTitle = SelectedSignatureType.SignatureType.SubTitle
            });

            CurrentExecution.Instance.SetCourierInfo(_trackingNumber, citiboxSignatureType.LabelCode, phoneNumber, SelectedSignatureType.Notes, citiboxSignatureType.PickType, SelectedSignatureType.SignatureType.SubTitle);
        }

        /// <summary>
        /// Builds a plus sign, then the country code, then the number. For example, 34 and
        /// 600111222 give "+34600111222".
        /// </summary>
        private string GetCitiboxPhoneNumer()
        {
            CitiboxSignatureType citiboxsignaturetype = (CitiboxSignatureType)SelectedSignatureType.SignatureType;
            return $"+{citiboxsignaturetype.PhoneCountryCode}{citiboxsignaturetype.SelectedPhoneNumber}";
        }

        
         /// <summary>
         /// Feeds the given image bytes to the selected page only when its type is Camera or
         /// CameraWithQR. Any other type is ignored, and exceptions are logged without being
         /// rethrown.
         /// </summary>
         public void UItestCapturePhoto( byte[] iconBytes)         
         {             
             try             
             {                 
                    if (SelectedSignatureType != null)                 
                    {                     
                        if (SelectedSignatureType.SignatureType.SignatureType == SignatureCaptureTypeEnum.Camera || SelectedSignatureType.SignatureType.SignatureType == SignatureCaptureTypeEnum.CameraWithQR)                     
                        { 
                            SelectedSignatureType.UITestOnTakePhoto(iconBytes); 
                        } 
                    } 
             }  
             catch (Exception e)             
             { 
                    LoggingManager.Instance.ErrorAsync(e);             
             }         
         }
       
        #endregion
    }
}
