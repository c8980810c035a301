/*
 * Drives the valorization step of an assistant. It shows the amounts, totals and signer fiscal id
 * held by the service-amounts presentation, lists the checklist instructions of the before-totals
 * type, and decides when the advance option is active. A volumes-changed subscription, made in the
 * constructor and removed on dispose, reloads the checklist while keeping earlier selections.
 * Advancing submits through the presentation, and the submit result picks the next screen: photo
 * capture, payments or signature. The mode comes from Prepare or from the saved bundle and is
 * passed on to the photo, payment and signature screens.
 */
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived;
using PelviDor.Mobile.Application.ViewModels.Assistants;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Signatures;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.VatNrValidation;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Amounts;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class ValorizationViewModel : AssistantsViewModel, IExecutionViewModel, IMvxViewModel<ValorizationParameters>
    {
        /// <summary>
        /// This token is the handle DisposeManagedResources uses to unsubscribe the volumes-changed
        /// handler registered in the constructor.
        /// </summary>
        private SubscriptionToken _volumesChangedNotificationToken;
        private string _pageTitle;
        private string _pageSubTitle;
        private string _signerVat;
        private bool _isSignerVatValid;
        private ObservableCollection<CheckListItemModel> _beforeTotalsInstructions;

        protected override PresentationBase Presentation => PresentationContainer.ServiceAmounts;
        protected ServiceAmountsPresentation TypedPresentation => Presentation as ServiceAmountsPresentation;
        /// <summary>
        /// The presentation is read on every get, and the field only mirrors the latest value.
        /// Bindings refresh only when PageTitle is raised, as in InitializePresentationAsync and
        /// OnVolumesChangedAsync.
        /// </summary>
        public override string PageTitle
        {
            get
            {
                var newPageTitle = this.TypedPresentation.Title;
                if (_pageTitle != newPageTitle)
                {
                    _pageTitle = newPageTitle;
                }
                return _pageTitle;
            }
        }
        public string PageSubTitle
        {
            get
            {
                var newPageSubTitle = this.TypedPresentation.SubTitle;
                if (_pageSubTitle != newPageSubTitle)
                {
                    _pageSubTitle = newPageSubTitle;
                }
                return _pageSubTitle;
            }
        }
        public IFiscalIdPresentation Identification
        {
            get { return TypedPresentation.Identification; }
        }
        /// <summary>
        /// Each read builds a new list of wrapper objects, so instances are not kept across reads.
        /// The result is null when the presentation has no amounts.
        /// </summary>
        public IList<Valorization.AmountModel> Amounts
        {
            get
            {
                var amounts = TypedPresentation.Amounts;
                return amounts?.Select(a => new Valorization.AmountModel(this, a)).ToList();
            }
        }
        /// <summary>
        /// Returns false when Amounts is null. Each call rebuilds the wrappers to check their error
        /// flags.
        /// </summary>
        protected bool HasAnyAmountWithError => Amounts?.Any(a => a.Presentation.ShowError) ?? false;        
        public ITotalsPresentation Totals
        {
            get { return TypedPresentation.Total; }
        }
        public string SignerVat
        {
            get
            {
                return _signerVat;
            }
            // The value is pushed into the presentation and validated first, and SignerVat is
            // raised last. Anything that reacts to that notification then reads the new
            // IsSignerVatValid and SignerVatError.
            set
            {
                if (_signerVat != value)
                {
                    _signerVat = value;
                    TypedPresentation.AddIdentification(_signerVat);
                    IsSignerVatValid = ValidateFiscalIdentification(_signerVat);
                    RaisePropertyChanged(() => SignerVat);
                }
            }
        }
        public bool IsSignerVatValid
        {
            get
            {
                return _isSignerVatValid;
            }

            set
            {
                if (_isSignerVatValid != value)
                {
                    _isSignerVatValid = value;
                    RaisePropertyChanged(() => IsSignerVatValid);
                }
            }
        }
        [DependsOn(nameof(SignerVat), false)]
        public string SignerVatError
        {
            // Returns null while the id is valid, otherwise the localized incorrect-value message.
            get => IsSignerVatValid ? null : TextSource.GetText("Message_Error_Incorrect");
        }
        public ObservableCollection<CheckListItemModel> BeforeTotalsInstructions
        {
            get
            {
                return _beforeTotalsInstructions;
            }
            set
            {
                if (_beforeTotalsInstructions != value)
                {
                    _beforeTotalsInstructions = value;
                    RaisePropertyChanged(() => BeforeTotalsInstructions);
                }
            }
        }

        public override ScreenEnum AssistantScreen => ScreenEnum.Valorization;

        /// <summary>
        /// The subscription is made at construction rather than when the view is shown, so it stays
        /// active until disposal.
        /// </summary>
        public ValorizationViewModel(Core.Services.IServicesFacade servicesFacade) : base(servicesFacade)
        {
            _volumesChangedNotificationToken = NotificationManager.Subscribe<NotificationValorizationVolumesChangedMessage>(OnVolumesChangedAsync);
        }
        public void Prepare(ValorizationParameters parameter)
        {
            Mode = parameter.Mode;
        }
        protected override async Task OnViewShownAsync()
        {
            await base.OnViewShownAsync();

            // Runs on every view show, after the base handling.
            SubscribeEvent<NotificationShowVolumesReceivedMessage>(OnShowVolumesReceivedAsync, "DEFAULT");
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // The mode is stored by its enum name so ReloadFromBundle can parse it back.
            bundle.Data.Add("Mode", Mode.ToString());
            base.SaveStateToBundle(bundle);
        }
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // If the bundle has no "Mode" entry, the empty default string makes Enum.Parse throw
            // an ArgumentException.
            Mode = (InitializeModeEnum)System.Enum.Parse(typeof(InitializeModeEnum), state.GetValue("Mode", ""));
        }
        /// <summary>
        /// The presentation must be initialized before Amounts is read. Assigning SignerVat from
        /// the loaded FiscalID runs the setter, which writes the id back into the presentation and
        /// sets IsSignerVatValid.
        /// </summary>
        protected override async Task InitializePresentationAsync()
        {
            await TypedPresentation.InitializeAsync();
            if (Amounts.SafeAny(a => a.MustShowMessageToReadAllVolumes()))
            {
                await NotificationManager.PublishInfoNotificationAsync(TextSource.GetText("Message_Info_PressRedIconToReadVolumes"));
            }
            await RaisePropertyChanged(() => PageTitle);
            await RaisePropertyChanged(() => PageSubTitle);
            await RaisePropertyChanged(() => Amounts);
            await RaisePropertyChanged(() => Totals);
            SignerVat = Identification.FiscalID;
            await RaisePropertyChanged(() => Identification);
        }
        protected override async Task LoadCheckListItemsAsync()
        {
            await base.LoadCheckListItemsAsync();
            SetBeforeTotalsInstructions();
        }
        private void SetBeforeTotalsInstructions()
        {
            // The previous collection is emptied before being replaced. The new collection keeps
            // only BeforeTotals items, and each description is recomputed from the current
            // selected-volumes total.
            BeforeTotalsInstructions?.Clear();
            BeforeTotalsInstructions = new ObservableCollection<CheckListItemModel>(CheckListItems
                .Where(i => i.Type == CheckListItemTypeEnum.BeforeTotals).ToList());
            BeforeTotalsInstructions.SafeForEach(item => SetCheckListItemUpdatedDescription(item));
        }
        /// <summary>
        /// Adds barcode read type, add photos and advance to the base command list.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var providedCommands = base.CreateProvidedContextCommands();
            providedCommands.Add(OPTION_BARCODEREADTYPE);
            providedCommands.Add(OPTION_ADDPHOTOS);
            providedCommands.Add(OPTION_ADVANCE);

            return providedCommands;
        }
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE",
                                                  (o) =>
                                                  {
                                                      // Advance is active only when the menu options are
                                                      // hidden, every checklist item is selected and no
                                                      // amount shows an error. For example, if all items
                                                      // are checked but one amount has ShowError set, the
                                                      // option stays inactive.
                                                      o.IsActive = !IsMenuOptionsVisible && AllCheckItemsSelected && !HasAnyAmountWithError;
                                                  });
        }
        /// <summary>
        /// Handled options are not consumed: the base method also runs for every id, and its result
        /// is returned.
        /// </summary>
        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                case "MENUITEMID_ADDPHOTOS":
                    await NavigateAsync<PhotoFreeCaptureViewModel, PhotoFreeCaptureParameters>(new PhotoFreeCaptureParameters() { Mode = Mode });
                    break;
                case "MENUITEMID_ADVANCE":
                    // The submit outcome is not returned here. It arrives as a notification
                    // handled by OnSubmitResultAsync.
                    await TrySubmitAsync(TypedPresentation.Context, () => TypedPresentation.TrySubmitAsync());
                    break;
            }
            return await base.ProcessOptionAsync(selectedOptionId);
        }
        /// <summary>
        /// The base handler runs first. KO publishes the message as an error and stays on this
        /// screen, Photo and GoToPayments open their own screens, and any other result opens the
        /// signature screen.
        /// </summary>
        protected override async Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            await base.OnSubmitResultAsync(submitMessage);
            if (submitMessage.Result == SubmitResultEnum.KO)
            {
                await this.PublishErrorNotificationAsync(submitMessage.Message);
                return;
            }
            if (submitMessage.Result == SubmitResultEnum.Photo)
            {
                await NavigateAsync<PhotoSequencialCaptureViewModel, PhotoSequencialCaptureParameters>(new PhotoSequencialCaptureParameters { Mode = Mode });
            }
            else if (submitMessage.Result == SubmitResultEnum.GoToPayments)
            {
                await NavigateAsync<PaymentViewModel, PaymentParameters>(new PaymentParameters { Mode = Mode });
            }
            else
            {
                await NavigateAsync<SignatureViewModel, SignatureParameters>(
                            new SignatureParameters
                            {
                                SignatureViewNavigation = new SignatureViewModelNavigation(Mode, false, "", false, false)
                            });
            }
        }
        /// <summary>
        /// The current items are copied before reloading so their selections can be matched by Id
        /// afterwards. Items with no earlier match keep whatever selection the reload gave them.
        /// </summary>
        private async Task OnVolumesChangedAsync(NotificationValorizationVolumesChangedMessage obj)
        {
            var checkListItems = new List<CheckListItemModel>(this.CheckListItems);
            await LoadCheckListItemsAsync();
            foreach (var item in CheckListItems)
            {
                // Mantegnim el checked si ja estava seleccionat 
                var existent = checkListItems.FirstOrDefault(i => i.Id == item.Id);
                if (existent != null)
                {
                    item.IsSelected = existent.IsSelected;
                }
                SetCheckListItemUpdatedDescription(item);
            }

            // Titles come from the presentation and may change with the volumes, so they are
            // raised again.
            await RaisePropertyChanged(() => PageTitle);
            await RaisePropertyChanged(() => PageSubTitle);

            // The advance option depends on AllCheckItemsSelected, so commands are refreshed after
            // selections are restored.
            await UpdateAvailableContextCommandsAsync();
        }
        private void SetCheckListItemUpdatedDescription(CheckListItemModel item)
        {
            // The text depends on TypedPresentation.SelectedVolumesTotal, so it must be recomputed
            // whenever the selected volumes change.
            item.Description = CurrentAssistant.GetUpdatedDescription(item.ParentInstruction, TypedPresentation.SelectedVolumesTotal);
        }
        protected override void DisposeManagedResources()
        {
            // The token is cleared after unsubscribing, so a repeated dispose does not unsubscribe
            // a second time.
            if (_volumesChangedNotificationToken != null)
            {
                NotificationManager.Unsubscribe(_volumesChangedNotificationToken);
                _volumesChangedNotificationToken = null;
            }
            base.DisposeManagedResources();
        }
        protected override void OnBack()
        {
            // The presentation accepts its changes before the base back handling runs.
            TypedPresentation.AcceptChangesAsync();
            base.OnBack();
        }
        private async Task OnShowVolumesReceivedAsync(NotificationShowVolumesReceivedMessage msg)
        {
            var sender = msg.Sender;
            var viewModelParams = new VolumesReceivedParameters();

            // Passes the service numbers of every amount flagged with an error or a warning. The
            // list is null when Amounts is null.
            viewModelParams.ServiceNumbers = Amounts?.Where(a => a.Presentation?.ShowError == true || a.Presentation?.ShowWarning == true)?.Select(a => a.Presentation.ServiceNumber)?.ToList();
            viewModelParams.IsDeliveryType = CurrentExecution.Instance.Execution.IsDeliveryType();
            // The volumes screen is opened as a child in the navigation stack.
            await NavigateAsync<VolumesReceivedViewModel, VolumesReceivedParameters>(viewModelParams, NavigationStackModeEnum.Child);
        }

        /// <summary>
        /// A new PersonalIdValidation is created for each call, and its result is returned
        /// directly.
        /// </summary>
        public bool ValidateFiscalIdentification(string identification)
        {
            return new PersonalIdValidation().Validate(identification);
        }
    }
}
