using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Messages.OneWay;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using MvvmCross.Commands;

namespace JalvaNex.Libraries.Core.ViewModels.ContextualMenu
{
    /// <summary>
    /// A view model with a contextual menu: it provides its options to the application context,
    /// keeps their state up to date, tells the views when the menu must be built again, and runs
    /// the option the user chooses.
    /// </summary>
    public abstract class ContextualMenuViewModel : ViewModel, IApplicationContextViewModel
    {
        #region Fields

        private ContextOptionsCollection _availableContextCommands = new ContextOptionsCollection();
        private IList<IOption> _providedContextCommands;
        private bool _isMenuOptionsVisible;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextualMenuViewModel"/> class.
        /// </summary>
        protected ContextualMenuViewModel()
        {
            ProcessOptionCommand = new MvxCommand<string>(OnProcessOption);
        }

        #endregion

        #region Properties

        /// <summary>
        /// How the view model sets up its contextual menu.
        /// </summary>
        public virtual ContextualMenuInitializationModeEnum ContextualMenuInitializationMode => ContextualMenuInitializationModeEnum.Auto;

        /// <summary>
        /// Whether the options are created when the view model is initialized.
        /// </summary>
        protected virtual bool CreateContextualOptionsOnStart =>
            ContextualMenuInitializationMode != ContextualMenuInitializationModeEnum.None
            && ContextualMenuInitializationMode != ContextualMenuInitializationModeEnum.Controlled;

        /// <summary>
        /// Runs an option; its parameter is the option's identifier.
        /// </summary>
        public ICommand ProcessOptionCommand { get; }

        /// <summary>
        /// The options the view model provides (those <see cref="CreateProvidedContextCommands"/>
        /// made last; made on first read if none yet).
        /// </summary>
        public IList<IOption> ProvidedContextCommands => _providedContextCommands ?? (_providedContextCommands = CreateProvidedContextCommands());

        /// <summary>
        /// The options the view model offers now.
        /// </summary>
        public ContextOptionsCollection AvailableContextCommands
        {
            get => _availableContextCommands;
            set
            {
                if (!ReferenceEquals(_availableContextCommands, value))
                {
                    _availableContextCommands = value;
                    RaisePropertyChanged(() => AvailableContextCommands);
                }
            }
        }

        /// <summary>
        /// Whether the menu of options is shown (options usually go inactive meanwhile).
        /// </summary>
        public bool IsMenuOptionsVisible
        {
            get => _isMenuOptionsVisible;
            set
            {
                if (_isMenuOptionsVisible != value)
                {
                    _isMenuOptionsVisible = value;
                    RaisePropertyChanged(() => IsMenuOptionsVisible);
                    _ = OnIsMenuOptionsVisibleChangedAsync();
                }
            }
        }

        /// <summary>
        /// Whether the main contextual menu is hidden once an option has been run (unless the
        /// application context shows several pages).
        /// </summary>
        public virtual bool HideMainContextualMenuOnProcessOption => true;

        /// <summary>
        /// Whether the view model's options make an application context of their own (a view
        /// model shown inside another one provides its options to its parent instead).
        /// </summary>
        protected virtual bool OwnsApplicationContext => true;

        /// <summary>
        /// Tags of the view model's application context.
        /// </summary>
        protected virtual IEnumerable<string> ContextTags => Enumerable.Empty<string>();

        #endregion

        #region Lifecycle

        /// <inheritdoc/>
        public override async Task Initialize()
        {
            await base.Initialize().ConfigureAwait(true);

            if (CreateContextualOptionsOnStart)
            {
                CreateAvailableContextCommands();
            }
        }

        /// <inheritdoc/>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                ApplicationContextService.RemoveContext(this);
            }

            base.ViewDestroy(viewFinishing);
        }

        #endregion

        #region Options

        /// <summary>
        /// Creates the options the view model provides to the application context.
        /// </summary>
        /// <returns>The options.</returns>
        protected virtual IList<IOption> CreateProvidedContextCommands()
        {
            return new List<IOption>();
        }

        /// <summary>
        /// Sets up the options as <see cref="ContextualMenuInitializationMode"/> says.
        /// </summary>
        public virtual void CreateAvailableContextCommands()
        {
            switch (ContextualMenuInitializationMode)
            {
                case ContextualMenuInitializationModeEnum.None:
                    return;

                case ContextualMenuInitializationModeEnum.ReuseExisting:
                    // The options already built are kept (and made current again); they are built
                    // only the first time.
                    if (AvailableContextCommands != null && AvailableContextCommands.Count > 0)
                    {
                        SetApplicationContext();
                        UpdateAvailableContextCommands();
                        return;
                    }

                    break;

                case ContextualMenuInitializationModeEnum.Clear:
                    AvailableContextCommands = new ContextOptionsCollection();
                    SetApplicationContext();
                    return;
            }

            CreateAvailableContextualOptions(ContextualMenuTypeEnum.All);
        }

        /// <summary>
        /// Creates the options anew, makes them those of the view model's application context and
        /// updates their state.
        /// </summary>
        /// <param name="contextualMenuType">The parts of the menu concerned.</param>
        protected void CreateAvailableContextualOptions(ContextualMenuTypeEnum contextualMenuType)
        {
            _providedContextCommands = CreateProvidedContextCommands();
            AvailableContextCommands = new ContextOptionsCollection(_providedContextCommands);
            SetApplicationContext();
            UpdateAvailableContextCommands();
        }

        /// <summary>
        /// Makes the view model's options and tags the current application context, when it owns one.
        /// </summary>
        private void SetApplicationContext()
        {
            if (OwnsApplicationContext)
            {
                ApplicationContextService.SetContext(this, AvailableContextCommands, ContextTags);
            }
        }

        /// <summary>
        /// Sets up the options (see <see cref="CreateAvailableContextCommands"/>) and tells the
        /// views to build the menu again; for view models that create them later than at
        /// initialization.
        /// </summary>
        protected Task CreateContextualOptionsAsync()
        {
            CreateAvailableContextCommands();
            return NotificationManager.PublishAsync(new NotificationUpdateSimpleMenuMessage(this, ContextualMenuTypeEnum.All));
        }

        /// <summary>
        /// Updates the state (active, text, image) of the offered options.
        /// </summary>
        public virtual void UpdateAvailableContextCommands()
        {
        }

        /// <summary>
        /// Updates the options' state and tells the views in the given context to build the menu
        /// again.
        /// </summary>
        /// <param name="contextualMenuType">The parts of the menu concerned.</param>
        /// <param name="context">The context the views listen in.</param>
        protected virtual Task UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum contextualMenuType = ContextualMenuTypeEnum.All, string context = "DEFAULT")
        {
            UpdateAvailableContextCommands();
            return NotificationManager.PublishAsync(new NotificationUpdateSimpleMenuMessage(this, contextualMenuType), context);
        }

        /// <summary>
        /// Runs the option chosen by the user.
        /// </summary>
        /// <param name="selectedOptionId">Identifier of the option.</param>
        public virtual async void OnProcessOption(string selectedOptionId)
        {
            await ProcessOptionAsync(selectedOptionId).ConfigureAwait(true);
        }

        /// <summary>
        /// Runs an option.
        /// </summary>
        /// <param name="selectedOptionId">Identifier of the option.</param>
        /// <returns>Whether the option was handled; the base handles none.</returns>
        public virtual Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            return Task.FromResult(false);
        }

        #endregion

        #region Menu visibility

        /// <summary>
        /// The menu of options was shown.
        /// </summary>
        public virtual Task OnMenuShownAsync()
        {
            IsMenuOptionsVisible = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The menu of options was hidden.
        /// </summary>
        public virtual Task OnMenuHiddenAsync()
        {
            IsMenuOptionsVisible = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs when <see cref="IsMenuOptionsVisible"/> changes: the options' state is updated.
        /// </summary>
        public virtual Task OnIsMenuOptionsVisibleChangedAsync()
        {
            return UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.VisibilityChanged);
        }

        #endregion
    }
}
