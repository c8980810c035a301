/*
 * Connects a payment screen to its typed payment presentation and hands user actions on to it.
 * Bindings read the title, amount, message, permission flags and payment state straight from the
 * presentation. Mode arrives through Prepare and is saved to and restored from the state bundle as
 * text. InitializePresentationAsync builds the payment type list and copies the mobile number.
 * Commands and menu options run through ExecutePaymentActionAsync, which refreshes the interface
 * afterwards. Submit results lead to an error notification, photo capture or signature navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Assistants;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Payment;
using PelviDor.Mobile.Application.ViewModels.Signatures;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Operation.Payment;
using PelviDor.Mobile.Presentation.Logic.Common.Assistants;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Payment;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using PresentationCommon = PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class PaymentViewModel : AssistantsViewModel, IExecutionViewModel, IMvxViewModel<PaymentParameters>
    {
        #region Fields
        /// <summary>
        /// Holds the last title read; the getter below overwrites it on every read, so it never
        /// lags the presentation.
        /// </summary>
        private string _pageTitle;
        private string _pageSubTitle;
        private ObservableCollection<PaymentTypeModel> _availablePaymentTypes = new ObservableCollection<PaymentTypeModel>();
        private string _mobileNumber;
        private List<CheckListItemModel> _afterPaymentTypesInstructions;
        private readonly ICommand _setPaymentOrderCommand;
        private readonly ICommand _cancelPaymentOrderCommand;
        private readonly ICommand _confirmPaymentOrderCommand;
        private readonly ICommand _paymentSelectedCommand;
        #endregion

        #region MvxViewModel
        protected override PresentationCommon.PresentationBase Presentation => PresentationCommon.PresentationContainer.Payment;
        /// <summary>
        /// Uses an "as" cast, so it is null when Presentation is not a PaymentPresentation. Only
        /// MobileNumberError checks for that; the other members dereference it directly.
        /// </summary>
        protected PaymentPresentation TypedPresentation => Presentation as PaymentPresentation;
        public override string PageTitle
        {
            // Reads the title from the presentation on every access and raises no change
            // notification itself.
            get
            {
                var newPageTitle = TypedPresentation.GetTitle();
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
                var newPageSubTitle = TypedPresentation.GetSubTitle();
                if (_pageSubTitle != newPageSubTitle)
                {
                    _pageSubTitle = newPageSubTitle;
                }
                return _pageSubTitle;
            }
        }

        /// <summary>
        /// Computed on each read with no backing field, so InitializePresentationAsync has to raise
        /// its change explicitly.
        /// </summary>
        public string FormattedAmount => TypedPresentation.GetFormattedAmount();

        public ObservableCollection<PaymentTypeModel> AvailablePaymentTypes
        {
            get => _availablePaymentTypes;
            set
            {
                // Compares references, so a new collection always raises a change even when its
                // contents are equal.
                if (_availablePaymentTypes != value)
                {
                    _availablePaymentTypes = value;
                    RaisePropertyChanged(() => AvailablePaymentTypes);
                }
            }
        }

        public string MobileNumber
        {
            get => _mobileNumber;
            set
            {
                if (_mobileNumber != value)
                {
                    _mobileNumber = value;
                    RaisePropertyChanged(() => MobileNumber);
                }
            }
        }

        /// <summary>
        /// Gives null when there is no presentation, when the payment type is not Mobile, or when a
        /// number is entered. Example: type Mobile with an empty number gives the
        /// "Message_Error_Obligatory" text, and typing a digit clears it. UpdateInterface also
        /// raises it after payment actions.
        /// </summary>
        [DependsOn(nameof(MobileNumber))]
        public string MobileNumberError
            => TypedPresentation == null ||
               TypedPresentation.PaymentType != MobilePaymentTypeEnum.Mobile ||
               !MobileNumber.IsNullOrEmpty()
                ? null
                : TextSource.GetText("Message_Error_Obligatory");

        /// <summary>
        /// These flags are read live from the presentation. Of them, UpdateInterface raises only
        /// AllowPaymentActions; UpdateAvailableContextCommands reads all four.
        /// </summary>
        public bool AllowPaymentActions => TypedPresentation.AllowPaymentActions;
        public bool AllowPaymentRequest => TypedPresentation.AllowPaymentRequest;
        public bool AllowPaymentCancelation => TypedPresentation.AllowPaymentCancelation;
        public bool AllowPaymentConfirmation => TypedPresentation.AllowPaymentConfirmation;

        public string Message => TypedPresentation.GetMessage();

        public List<CheckListItemModel> AfterPaymentTypesInstructions
        {
            get => _afterPaymentTypesInstructions;
            set
            {
                if (_afterPaymentTypesInstructions != value)
                {
                    _afterPaymentTypesInstructions = value;
                    RaisePropertyChanged(() => AfterPaymentTypesInstructions);
                }
            }
        }
        #endregion

        #region AssistantsViewModel
        public override ScreenEnum AssistantScreen => ScreenEnum.Payment;
        #endregion
        #region Commands
        public ICommand SetPaymentOrderCommand => _setPaymentOrderCommand;
        public ICommand CancelPaymentOrderCommand => _cancelPaymentOrderCommand;
        public ICommand ConfirmPaymentOrderCommand => _confirmPaymentOrderCommand;
        public ICommand PaymentSelectedCommand => _paymentSelectedCommand;
        #endregion Commands

        /// <summary>
        /// Commands are created once; every one dispatches to a private handler below.
        /// </summary>
        public PaymentViewModel(
            IServicesFacade servicesFacade) : base(servicesFacade)
        {
            _setPaymentOrderCommand = new MvxCommand(OnSetPaymentOrder);
            _cancelPaymentOrderCommand = new MvxCommand(OnCancelPaymentOrder);
            _confirmPaymentOrderCommand = new MvxCommand(OnConfirmPaymentOrder);
            _paymentSelectedCommand = new MvxCommand<PaymentTypeModel>(OnPaymentSelected);
        }

        #region IMvxViewModel
        /// <summary>
        /// Only Mode is taken from the navigation parameters.
        /// </summary>
        public void Prepare(PaymentParameters parameter)
        {
            Mode = parameter.Mode;
        }
        #endregion

        #region State management
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Mode is stored as its enum member name so ReloadFromBundle can parse it back.
            bundle.Data.Add(nameof(Mode), Mode.ToString());
            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            // Base state is restored first. Enum.Parse throws if the stored text is not an
            // InitializeModeEnum member name.
            Mode = (PresentationCommon.InitializeModeEnum)Enum.Parse(typeof(PresentationCommon.InitializeModeEnum), state.GetValue(nameof(Mode), ""));
        }
        #endregion

        #region ViewModel lifecicle
        public override async Task Initialize()
        {
            await base.Initialize();
        }
        #endregion

        #region PresentationBase
        protected override async Task InitializePresentationAsync()
        {
            // Empties the bound list before the presentation reinitialises, so stale types are not
            // shown while it loads.
            AvailablePaymentTypes.SafeClear();
            await TypedPresentation.InitializeAsync();
            // Select is lazy and runs only when the collection below enumerates it, which happens
            // after InitializeAsync has finished. Example: if the presentation's type is Mobile
            // and AllowPaymentDataChange is true, the Mobile model gets (true, true) and every
            // other type gets (false, false). This is the same pairing that OnPaymentSelected
            // applies.
            var paymentTypes = TypedPresentation.AvailablePaymentTypes.Select((pt) =>
            {
                return new PaymentTypeModel(this, pt, (pt == TypedPresentation.PaymentType), 
                    (pt == TypedPresentation.PaymentType && AllowPaymentDataChange));
            });
            // Assigns a new collection, so the setter always raises AvailablePaymentTypes.
            AvailablePaymentTypes = new ObservableCollection<PaymentTypeModel>(paymentTypes);
            // Raises MobileNumber only if the presentation's value differs from the current one.
            MobileNumber = TypedPresentation.MobileNumber;
            await RaisePropertyChanged(() => FormattedAmount);
        }

        protected override async Task LoadCheckListItemsAsync()
        {
            await base.LoadCheckListItemsAsync();
            // ToList makes a new list, so the reference-comparing setter always raises the change.
            AfterPaymentTypesInstructions = CheckListItems
                .Where((i) => i.Type == CheckListItemTypeEnum.Payment)
                .ToList();
        }
        #endregion

        #region ContextualOptions
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // Appends three payment options routed to ProcessOptionCommand, plus the advance
            // option, to the base options.
            IList<IOption> options = base.CreateProvidedContextCommands();
            options.Add(new PresentationCommon.OptionExtended(PresentationCommon.Constants.OPTIONBASE_REQUESTPAYMENT,
                    TextSource.GetText(PresentationCommon.Constants.OPTIONBASE_REQUESTPAYMENT.ResourceKey),
                    ProcessOptionCommand, true, false));
            options.Add(new PresentationCommon.OptionExtended(PresentationCommon.Constants.OPTIONBASE_CANCELPAYMENT,
                    TextSource.GetText(PresentationCommon.Constants.OPTIONBASE_CANCELPAYMENT.ResourceKey),
                    ProcessOptionCommand, true, false));
            options.Add(new PresentationCommon.OptionExtended(PresentationCommon.Constants.OPTIONBASE_CONFIRMPAYMENT,
                    TextSource.GetText(PresentationCommon.Constants.OPTIONBASE_CONFIRMPAYMENT.ResourceKey),
                    ProcessOptionCommand, true, false));
            options.Add(OPTION_ADVANCE);
            return options;
        }

        public override void UpdateAvailableContextCommands()
        {
            // Each payment option is active only while the menu options are hidden,
            // AllowPaymentActions is true and its own specific flag is true.
            base.UpdateAvailableContextCommands();
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_REQUESTPAYMENT",
                (o) =>
                {
                    o.IsActive = !IsMenuOptionsVisible && AllowPaymentActions && AllowPaymentRequest;
                });
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CANCELPAYMENT",
                (o) =>
                {
                    o.IsActive = !IsMenuOptionsVisible && AllowPaymentActions && AllowPaymentCancelation;
                });
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIRMPAYMENT",
                (o) =>
                {
                    o.IsActive = !IsMenuOptionsVisible && AllowPaymentActions && AllowPaymentConfirmation;
                });
            // The advance option depends on the selected type. With no type selected it is
            // inactive. With Mobile selected it also needs the state OrderConfirmed and all check
            // items selected. With any other type it needs only the check items. Example: Mobile
            // selected, every item checked, state not OrderConfirmed gives an inactive option.
            if (AvailablePaymentTypes.Any((a) => a.IsSelected))
            {
                // First picks the first selected model. OnPaymentSelected and initialization mark
                // at most one as selected.
                if (AvailablePaymentTypes.First((a) => a.IsSelected).PaymentType == MobilePaymentTypeEnum.Mobile)
                {
                    AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE",
                            (o) =>
                            {
                                o.IsActive = !IsMenuOptionsVisible && 
                                             TypedPresentation.PaymentState == MobilePaymentStateEnum.OrderConfirmed && 
                                             AllCheckItemsSelected;
                            });
                }
                else
                {
                    AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE",
                            (o) =>
                            {
                                o.IsActive = !IsMenuOptionsVisible && 
                                             AllCheckItemsSelected;
                            });
                }
            }
            else
            {
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE",
                    (o) =>
                    {
                        o.IsActive = false;
                    });
            }
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                case "MENUITEMID_ADVANCE":
                    // Submits through the base TrySubmitAsync with the presentation context. The
                    // lambda uses PresentationContainer.Payment, which is the same object
                    // Presentation returns.
                    await TrySubmitAsync(TypedPresentation.Context, () => PresentationCommon.PresentationContainer.Payment.TrySubmitAsync());
                    break;
                case "MENUITEMID_REQUESTPAYMENT":
                    // Commands start their work without awaiting it, so true is returned before
                    // the payment action completes.
                    SetPaymentOrderCommand.Execute(null);
                    return true;
                case "MENUITEMID_CANCELPAYMENT":
                    CancelPaymentOrderCommand.Execute(null);
                    return true;
                case "MENUITEMID_CONFIRMPAYMENT":
                    ConfirmPaymentOrderCommand.Execute(null);
                    return true;
                default:
                    // Options not handled here go to the base class.
                    return await base.ProcessOptionAsync(selectedOptionId);
            }
            return true;
        }
        #endregion

        #region Privates
        private void OnSetPaymentOrder()
        {
            // The task is discarded, so the command returns at once; DoWorkAsync handles the busy
            // text and the later refresh.
            _ = ExecutePaymentActionAsync(async () =>
            {
                // The number is stored before the order is set, so the order uses the number
                // currently typed.
                await TypedPresentation.SetMobileNumberAsync(MobileNumber);
                await TypedPresentation.SetPaymentOrderAsync();
                // Disables every payment type model on the main thread once the order has been
                // placed.
                InvokeOnMainThread(() =>
                {
                    AvailablePaymentTypes.SafeForEach((pt) =>
                    {
                        pt.IsEnabled = false;
                    });
                }, true);
            });
        }

        private void OnCancelPaymentOrder()
        {
            _ = ExecutePaymentActionAsync(async () =>
            {
                await TypedPresentation.CancelPaymentOrderAsync();
                InvokeOnMainThread(() =>
                {
                    // Re-enables every payment type model without checking AllowPaymentDataChange,
                    // unlike OnPaymentSelected.
                    AvailablePaymentTypes.SafeForEach((pt) =>
                    {
                        pt.IsEnabled = true;
                    });
                }, true);
            });
        }

        private void OnConfirmPaymentOrder()
        {
            // Confirming only asks the presentation to verify the order; the interface refresh
            // comes from ExecutePaymentActionAsync.
            _ = ExecutePaymentActionAsync(() => TypedPresentation.VerifyPaymentOrderAsync());
        }

        private async void OnPaymentSelected(PaymentTypeModel obj)
        {
            // Waits for the presentation to change the type before the models are updated.
            await ExecutePaymentActionAsync(() => TypedPresentation.SetPaymentTypeAsync(obj.PaymentType));
            AvailablePaymentTypes.SafeForEach((pt) =>
            {
                // The chosen model becomes selected and is enabled only when
                // AllowPaymentDataChange is true; all other models are cleared and disabled.
                pt.SetSelectedAndEnabled((pt == obj), ((pt == obj) && AllowPaymentDataChange));
            });
            // Refreshes the options so the advance rules see the new selection.
            await UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.InformationDataOptions, "DEFAULT");
        }

        /// <summary>
        /// Wraps the action in DoWorkAsync with the processing busy text. A null action still
        /// triggers the interface refresh.
        /// </summary>
        private Task ExecutePaymentActionAsync(Func<Task> paymentAction)
        => DoWorkAsync(async () =>
           {
               if (paymentAction != null)
               {
                   await paymentAction();
               }
               // Refreshes on the main thread, because the action may finish on another thread.
               InvokeOnMainThread(UpdateInterface, true);
           }, TextSource.GetText("Message_Busy_Processing"), false);

        protected override void UpdateInterface()
        {
            base.UpdateInterface();
            // These properties are read from the presentation, so they change only when raised
            // here.
            RaisePropertyChanged(() => Message);
            RaisePropertyChanged(() => AllowPaymentActions);
            RaisePropertyChanged(() => MobileNumberError);
        }

        protected override async void OnBack()
        {
            // If going back is allowed, changes are accepted before the context is closed.
            // Otherwise the "Common_UnableToSubmit" error is shown and the screen stays open.
            if (TypedPresentation.CanGoBack)
            {
                await TypedPresentation.AcceptChangesAsync();
                CloseAndRemoveContext(this);
            }
            else
            {
                await this.PublishErrorNotificationAsync(TextSource.GetText("Common_UnableToSubmit"), NotificationModeEnum.Base, "DEFAULT");
            }
        }

        public override async Task<bool> CancelExecutionAsync(bool gotoMain)
        {
            if (TypedPresentation.CanGoBack)
            {
                // Returns whatever the presentation's cancel reports. When going back is blocked,
                // it shows the same error as OnBack and returns false.
                return await TypedPresentation.TryCancelAsync(gotoMain);
            }
            else
            {
                await this.PublishErrorNotificationAsync(TextSource.GetText("Common_UnableToSubmit"), NotificationModeEnum.Base, "DEFAULT");
                return false;
            }
        }

        protected override async Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            // Base handling runs first; then the result picks what follows.
            await base.OnSubmitResultAsync(submitMessage);

            if (submitMessage.Result == SubmitResultEnum.Failed)
            {
                // A failed submit shows the message carried by the submit result.
                await this.PublishErrorNotificationAsync(submitMessage.Message, NotificationModeEnum.Base, "DEFAULT");
            }
            else if (submitMessage.Result == SubmitResultEnum.PaymentOrderConfirm)
            {
                // PaymentOrderConfirm opens photo capture with the current Mode as the first stack
                // entry.
                await this.NavigateAsync<PhotoSequencialCaptureViewModel, PhotoSequencialCaptureParameters>(
                  new PhotoSequencialCaptureParameters() { Mode = this.Mode },
                  NavigationStackModeEnum.First);
            }
            else
            {
                // Any result other than Failed or PaymentOrderConfirm opens the signature screen
                // as the first stack entry, built from Mode and fixed arguments.
                await this.NavigateAsync<SignatureViewModel, SignatureParameters>(
                    new SignatureParameters()
                    {
                        SignatureViewNavigation = new SignatureViewModelNavigation(
                            this.Mode,
                            false,
                            "",
                            false,
                            false)
                    },
                    NavigationStackModeEnum.First);
            }
        }
        #endregion
    }
}
