/*
 * View model for a screen that shows contract acceptance terms during signature capture. MvvmCross
 * passes the navigation parameters to Prepare before Initialize runs, so the notification-context
 * flag is set before the menu is built. Initialize then turns the contract terms from the regional
 * settings into child view models. The context menu adds a rotate-signature option and an advance
 * option. ProcessOptionAsync handles both by their menu IDs: advance closes this context, and
 * rotate publishes a message and flips DisplayRotated.
 */
#region using directives

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.AcceptanceTerms;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Signature;
using MvvmCross.ViewModels;
using OptionExtended = PelviDor.Mobile.Presentation.Logic.Common.OptionExtended;

#endregion

namespace PelviDor.Mobile.Application.ViewModels
{
    public class AcceptanceTermsViewModel : PelviDorViewModel, IMvxViewModel<AcceptanceTermsParameters>
    {
        #region Variables

        /// <summary>
        /// Set once in Prepare; when true, UpdateAvailableContextCommands deactivates the rotate
        /// option.
        /// </summary>
        private bool _isG3NoticationContext;
        private SignatureTypeBaseClass _signatureType;

        #endregion

        #region Properties

        private ObservableCollection<AcceptanceTermsChildViewModel>
            _acceptanceTerms = new ObservableCollection<AcceptanceTermsChildViewModel>();

        private AcceptanceTermsChildViewModel _selectedAcceptanceTerms;

        protected override PresentationBase Presentation => PresentationContainer.Signature;

        protected ServiceSignaturesPresentation TypedPresentation => Presentation as ServiceSignaturesPresentation;

        /// <summary>
        /// Stores the first non-null CurrentPresentation, so later changes to the presentation's
        /// current entry are not seen here.
        /// </summary>
        public SignatureTypeBaseClass SignatureType => _signatureType ?? (_signatureType = TypedPresentation.CurrentPresentation);

        public ObservableCollection<AcceptanceTermsChildViewModel> AcceptanceTerms
        {
            get => _acceptanceTerms;
            set
            {
                // Reference comparison, so assigning the same collection instance again raises no
                // change notification.
                if (_acceptanceTerms != value)
                {
                    _acceptanceTerms = value;
                    RaisePropertyChanged(() => AcceptanceTerms);
                }
            }
        }

        public AcceptanceTermsChildViewModel SelectedAcceptanceTerms
        {
            get => _selectedAcceptanceTerms;
            set
            {
                if (_selectedAcceptanceTerms != value)
                {
                    _selectedAcceptanceTerms = value;
                    RaisePropertyChanged(() => SelectedAcceptanceTerms);
                }
            }
        }

        public bool IsDisplayRotated => DisplayRotated;

        #endregion

        #region Constructors

        public AcceptanceTermsViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
        }

        #endregion

        #region MvvmCross Overrides

        /// <summary>
        /// The IMvxViewModel&lt;AcceptanceTermsParameters&gt; hook, which receives the navigation
        /// parameter before Initialize.
        /// </summary>
        public void Prepare(AcceptanceTermsParameters parameter)
        {
            _isG3NoticationContext = parameter.IsNotificationContext;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Items are gathered in a plain list and wrapped once, so the view gets a single
            // AcceptanceTerms change instead of one collection event per item.
            List<AcceptanceTermsChildViewModel> backgroundList = new List<AcceptanceTermsChildViewModel>();
            // Awaits the shared settings instance, then makes one child per term pair, passing its
            // key, its value and this view model as parent.
            foreach (KeyValuePair<string, string> keyValuePair in (await RegionalSettingsList.Instance).GetContractTerms())
            {
                backgroundList.Add(new AcceptanceTermsChildViewModel(this,
                    keyValuePair.Key, keyValuePair.Value));
            }
            AcceptanceTerms = new ObservableCollection<AcceptanceTermsChildViewModel>(backgroundList);
        }

        #endregion

        #region Menu Management

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // Starts from the base options, so the rotate and advance entries are added after them
            // in that order.
            IList<IOption> returnList = base.CreateProvidedContextCommands();
            returnList.Add(new OptionExtended(Constants.OPTIONBASE_ROTATE_SIGNATURE,
                TextSource.GetText(Constants.OPTIONBASE_ROTATE_SIGNATURE.ResourceKey), ProcessOptionCommand));
            returnList.Add(OPTION_ADVANCE);
            return returnList;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
            // Matched by ID string; the ID must stay equal to the case label in
            // ProcessOptionAsync.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ROTATE_SIGNATURE", o => { o.IsActive = !_isG3NoticationContext; });
        }

        #endregion

        #region Option Handling

        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            switch (selectedOption)
            {
                case "MENUITEMID_ADVANCE":
                    CloseAndRemoveContext(this);
                    return true;
                case "MENUITEMID_ROTATE_SIGNATURE":
                    // The publish is awaited before the toggle, so subscribers handle the message
                    // while DisplayRotated still holds its old value.
                    await NotificationManager.PublishAsync(new NotificationRotateSignatureMessage(this), "DEFAULT");
                    DisplayRotated = !DisplayRotated;
                    return true;
                default:
                    // Any ID not handled here, including the base menu entries, goes to the base
                    // class.
                    return await base.ProcessOptionAsync(selectedOption);
            }
        }

        #endregion
    }
}
