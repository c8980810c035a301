/*
 * Backs a signature capture screen. It reads the signature, notes and satisfaction level from the
 * shared signature presentation, tracks whether a signature exists, and holds two offer-consent
 * flags. Prepare sets Mode from the navigation parameter, and ReloadFromBundle restores it after
 * state loss. Initialize then loads the presentation and copies state into the properties. Menu
 * options become notifications to the view, changes to the current execution, or a toggle of the
 * display rotation flag, which is static and shared across view models. Changes to IsEmpty feed
 * back into which menu options are active.
 */
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Signature;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;


namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// Also acts as an execution view model, and receives SignatureCaptureParameters when it is
    /// navigated to.
    /// </summary>
    public class SignatureCaptureViewModel : PelviDorViewModel, IExecutionViewModel, IMvxViewModel < Core.Models.ViewModelParameters.SignatureCaptureParameters >
    {
        private IList< Business.Entities.Operation.ServiceSatisfactionEnum > _satisfactionLevels;
        
        private bool _showAcceptanceTerms;

        /// <summary>
        /// Starts true, so the clean and advance options stay inactive until Initialize finds an
        /// existing signature image.
        /// </summary>
        private bool _isEmpty = true;
        /// <summary>
        /// Both offer flags default to true, and Initialize replaces them with the values stored on
        /// the current execution.
        /// </summary>
        private bool _allowOffers = true;
        private bool _doNotWantOffers = true;

        private readonly ICommand _showAcceptanceTermsCommand;
        private readonly ICommand _satisfactionCommand;
          
        public Presentation.Logic.Views.Signature.SignatureTypeBaseClass SignatureType
        {
            get
            {
                // Goes through TypedPresentation, which uses an as cast, so it yields null when
                // the container's Signature is not a ServiceSignaturesPresentation.
                return this.TypedPresentation.CurrentPresentation;
            }
        }

        public string Notes
        {
            get
            {
                return this.TypedPresentation.Notes;
            }
        }

        protected override Presentation.Logic.Common.PresentationBase Presentation
        {
            get
            {
                return PresentationContainer.Signature;
            }
        }

        protected Presentation.Logic.Views.Signature.ServiceSignaturesPresentation TypedPresentation
        {
            get
            {
                return this.Presentation as Presentation.Logic.Views.Signature.ServiceSignaturesPresentation;
            }
        }
        public Business.Entities.Operation.ServiceSatisfactionEnum Satisfaction
        {
            get
            {
                // Read straight from the container with no cached copy, so SetSatisfactionLevel
                // must raise the change itself for bindings to refresh.
                return PresentationContainer.Signature.ServiceSatisfaction;
            }
        }
        public IList< Business.Entities.Operation.ServiceSatisfactionEnum > SatisfactionLevels
        {
            get
            {
                // Built on first access and cached in the field, so the enum values are listed
                // only once per instance.
                return this._satisfactionLevels ?? (this._satisfactionLevels = JalvaNex.Libraries.Utilities.Extensions.EnumExtensions.GetEnumValues< Business.Entities.Operation.ServiceSatisfactionEnum >(typeof(Business.Entities.Operation.ServiceSatisfactionEnum)));
            }
        }
        public bool IsEmpty
        {
            get
            {
                return this._isEmpty;
            }
            set
            {
                if (this._isEmpty != value)
                {
                    this._isEmpty = value;
                    this.RaisePropertyChanged(() => this.IsEmpty);
                }
            }
        }

        public string ServiceLateInfo
        {
            get
            {
                // When the operation is not late this returns an empty string rather than whatever
                // late info is stored.
                if (!Business.Logic.Operation.CurrentExecution.Instance.Execution.OperationLate)
                {
                    return "";
                }
                return Business.Logic.Operation.CurrentExecution.Instance.Execution.ServiceLateInfo;
            }
        }
        public bool IsDisplayRotated
        {
            get
            {
                // Reads the static flag, so it reflects rotation changes made by any screen.
                return PelviDorViewModel.DisplayRotated;
            }
        }
        public bool ShowAcceptanceTerms
        {
            get
            {
                return this._showAcceptanceTerms;
            }
            set
            {
                if (this._showAcceptanceTerms != value)
                {
                    this._showAcceptanceTerms = value;
                    this.RaisePropertyChanged(() => this.ShowAcceptanceTerms);
                }
            }
        }

        public bool AllowOffers
        {
            get
            {
                return this._allowOffers;
            }
            set
            {
                if (this._allowOffers != value)
                {
                    this._allowOffers = value;
                    this.RaisePropertyChanged(() => this.AllowOffers);
                }
            }
        }
        public bool DoNotWantOffers
        {
            get
            {
                return this._doNotWantOffers;
            }
            set
            {
                if (this._doNotWantOffers != value)
                {
                    this._doNotWantOffers = value;
                    this.RaisePropertyChanged(() => this.DoNotWantOffers);
                }
            }
        }
        public ICommand ShowAcceptanceTermsCommand
        {
            get
            {
                return this._showAcceptanceTermsCommand;
            }
        }
        public ICommand SatisfactionCommand
        {
            get
            {
                return this._satisfactionCommand;
            }
        }

        public SignatureCaptureViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            this._showAcceptanceTermsCommand = new MvvmCross.Commands.MvxCommand(OnShowAcceptanceTerms);
            this._satisfactionCommand = new MvvmCross.Commands.MvxCommand(OnSatisfactionCommand);
        }
        public void Prepare(Core.Models.ViewModelParameters.SignatureCaptureParameters parameter)
        {
            // Mode is set here before Initialize runs. When state is restored instead,
            // ReloadFromBundle sets it.
            this.Mode = parameter.Mode;
        }
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Saved as the enum member's name so ReloadFromBundle can parse it back with
            // Enum.Parse.
            bundle.Data.Add("Mode", this.Mode.ToString());
            base.SaveStateToBundle(bundle);
        }
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            // The base reload runs first, then the saved name is parsed back into the same
            // InitializeModeEnum member.
            this.Mode = (InitializeModeEnum)Enum.Parse(typeof(InitializeModeEnum), state.GetValue("Mode", ""));
        }
        public override async Task Initialize()
        {
            await base.Initialize();
            // The terms panel is hidden each time the screen initializes, so a previous visit
            // cannot leave it showing.
            this.ShowAcceptanceTerms = false;

            await TypedPresentation.InitializeAsync(true, false, "", false, false);
            // All properties are refreshed after the presentation has loaded its data. IsEmpty is
            // set afterwards, so its own change notification still fires when a signature image
            // exists.
            await RaiseAllPropertiesChanged();
            this.IsEmpty = !TypedPresentation.HasSignatureImage;
            // The offer flags are loaded from the current execution, so values chosen earlier
            // survive leaving and returning.
            this.AllowOffers = Business.Logic.Operation.CurrentExecution.Instance.GetAllowOffersValue();
            this.DoNotWantOffers = Business.Logic.Operation.CurrentExecution.Instance.GetDoNotWantOffersValue();
        }
        public Task SetSignatureStreamAsync(System.IO.MemoryStream signatureStream)
        {
            // The view hands over the captured image stream, and storing it is left to the
            // presentation.
            return TypedPresentation.AddSignatureAsync(signatureStream);
        }
        protected override IList< IOption > CreateProvidedContextCommands()
        {
            // Extends the base options with clean, rotate signature and the shared advance option,
            // in that order.
            IList< IOption > list = base.CreateProvidedContextCommands();
            list.Add(new OptionExtended(PelviDor.Mobile.Presentation.Logic.Common.Constants.OPTIONBASE_CLEAN, base.TextSource.GetText(PelviDor.Mobile.Presentation.Logic.Common.Constants.OPTIONBASE_CLEAN.ResourceKey), base.ProcessOptionCommand, true, false, new string[0]));
            list.Add(new OptionExtended(PelviDor.Mobile.Presentation.Logic.Common.Constants.OPTIONBASE_ROTATE_SIGNATURE, base.TextSource.GetText(PelviDor.Mobile.Presentation.Logic.Common.Constants.OPTIONBASE_ROTATE_SIGNATURE.ResourceKey), base.ProcessOptionCommand, true, false, new string[0]));
            list.Add(OPTION_ADVANCE);
            return list;
        }
        public override async Task< bool > ProcessOptionAsync(string selectedOptionId)
        {
            // Option ids are matched as literal strings, and any id not listed falls through to
            // the base handler.
            switch (selectedOptionId)
            {
                case "MENUITEMID_CLEAN":
                    // The view is told to clear its drawing first. Setting IsEmpty then
                    // deactivates the clean and advance options.
                    await NotificationManager.PublishAsync(new Core.Messages.NotificationCleanSignatureMessage(this));
                    this.IsEmpty = true;
                    return true;
                case "MENUITEMID_ADVANCE":
                    // Order matters here. The view saves its stream, rotation is forced back, the
                    // offer flags are written to the execution, and the execution is serialized
                    // before the context closes.
                    await NotificationManager.PublishAsync(new Core.Messages.NotificationSaveSignatureStreamMessage(this));
                    // Sets the static flag to true whatever its current value, unlike the rotate
                    // option, which toggles it.
                    this.SetDisplayRotatedValue(true);
                    this.ShowAcceptanceTerms = false;
                    Business.Logic.Operation.CurrentExecution.Instance.SetAllowOffersValue(this.AllowOffers);
                    Business.Logic.Operation.CurrentExecution.Instance.SetDoNotWantOffersValue(this.DoNotWantOffers);
                    await Business.Logic.Operation.CurrentExecution.Instance.SerializeAsync();
                    base.CloseAndRemoveContext(this);
                    return true;
                case "MENUITEMID_ROTATE_SIGNATURE":
                    await NotificationManager.PublishAsync(new Core.Messages.NotificationRotateSignatureMessage(this));
                    // DisplayRotated is a static flag shared by every PelviDorViewModel, so
                    // toggling it here affects other screens that read it. It is flipped after the
                    // view has been told to rotate.
                    PelviDor.Mobile.Application.ViewModels.Base.PelviDorViewModel.DisplayRotated = !PelviDor.Mobile.Application.ViewModels.Base.PelviDorViewModel.DisplayRotated;
                    return true;
                default:
                    return await base.ProcessOptionAsync(selectedOptionId);
            }
        }
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
            // Clean and advance are active only when the menu is hidden and a signature exists.
            // For example, a hidden menu with IsEmpty false makes both active, while IsEmpty true
            // makes both inactive.
            base.AvailableContextCommands.SafeUpdateOption("MENUITEMID_CLEAN", delegate(IOption o)
            {
                o.IsActive = (!this.IsMenuOptionsVisible && !this.IsEmpty);
            });
            base.AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", delegate(IOption o)
            {
                o.IsActive = (!this.IsMenuOptionsVisible && !this.IsEmpty);
            });
        }
        /// <summary>
        /// Async void with the navigation call not awaited, so the flag is set and the message
        /// published before the terms screen opens. Nothing waits for navigation to finish.
        /// </summary>
        private async void OnShowAcceptanceTerms()
        {
            this.ShowAcceptanceTerms = true;
            await NotificationManager.PublishAsync(new Core.Messages.NotificationShowAcceptanceTermsMessage(this));
            // Pushes the terms screen onto the stack with no parameters and no cancellation token.
            NavigateAsync< AcceptanceTermsViewModel >(NavigationStackModeEnum.Add, null, default(CancellationToken));
        }
        private void OnSatisfactionCommand()
        {
            // The publish task is not awaited, so the command returns at once.
            NotificationManager.PublishAsync(new Core.Messages.NotificationShowSatisfactionChoiceMessage(this));
        }

        public void SetSatisfactionLevel(string satisfactionLevel)
        {
            // The raw string goes to the container, which owns the conversion. The Satisfaction
            // getter reads the container, hence the explicit change notification.
            PresentationContainer.Signature.SetSatisfaction(satisfactionLevel);
            this.RaisePropertyChanged(() => this.Satisfaction);
        }

        /// <summary>
        /// Tied to IsEmpty through the attribute. It refreshes the context commands whose active
        /// state depends on IsEmpty.
        /// </summary>
        [DependsOn("IsEmpty", false)]
        private void UpdateOptions()
        {
            UpdateAvailableContextCommandsAsync();
        }
        public void SetDisplayRotatedValue(bool rotated)
        {
            // Writes the static flag, which every screen that reads DisplayRotated sees.
            PelviDorViewModel.DisplayRotated = rotated;
        }
    }
}
