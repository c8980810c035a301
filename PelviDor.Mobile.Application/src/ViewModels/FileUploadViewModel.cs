using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Storage.Core;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.FileUpload;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Presentation.Logic.Common;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// FileUploadViewModel
    /// </summary>
    public class FileUploadViewModel : PelviDorSimpleMenuViewModel, IMvxViewModel<FileUploadParameters>
    {
        #region Private & protected attributes
        /// <summary>
        /// Starts as an empty collection so CurrentPage and CurrentPageTitle can read it before
        /// InitializeFileTypesAsync replaces it.
        /// </summary>
        private ObservableCollection<FileTypeUploadViewModel> _fileUploadTypes = new ObservableCollection<FileTypeUploadViewModel>();
        /// <summary>
        /// Index into FileUploadTypes. OnPageSelected never stores a negative value, but nothing
        /// here checks it against Count.
        /// </summary>
        private int _currentPageIndex;
        #endregion

        public ObservableCollection<FileTypeUploadViewModel> FileUploadTypes
        {
            get => _fileUploadTypes;
            set
            {
                // Reference comparison, so only assigning a different collection instance raises
                // the change notification.
                if(_fileUploadTypes != value)
                {
                    _fileUploadTypes = value;
                    RaisePropertyChanged(() => FileUploadTypes);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the current page.
        /// </summary>
        /// <value>The index of the current page.</value>
        [DependsOn(nameof(FileUploadTypes))]
        public int CurrentPageIndex
        {
            get => _currentPageIndex;
            set
            {
                // Analytics are logged only on a real page change, not when the same index is set
                // again.
                if (_currentPageIndex != value)
                {
                    _currentPageIndex = value;
                    RaisePropertyChanged(() => CurrentPageIndex);
                    // Reads CurrentUploadType after the index is stored, so analytics report the
                    // newly selected page.
                    AnalyticsManager.ViewSwitchedAsync(this, CurrentUploadType);
                }
            }
        }

        /// <summary>
        /// Gets the current page.
        /// </summary>
        /// <value>The current page.</value>
        protected FileTypeUploadViewModel CurrentPage => !FileUploadTypes.IsNullOrEmpty() ? FileUploadTypes[CurrentPageIndex] : null;

        /// <summary>
        /// Gets the current type of the page.
        /// </summary>
        /// <value>The type of the current page.</value>
        [DependsOn(nameof(CurrentPageIndex))]
        public string CurrentPageTitle => !FileUploadTypes.IsNullOrEmpty() && FileUploadTypes.Count > CurrentPageIndex ?
            FileUploadTypes[CurrentPageIndex].PageTitle : "";

        /// <summary>
        /// Gets the current type of the file upload.
        /// </summary>
        /// <value>The type of the current file upload.</value>
        protected string CurrentUploadType => CurrentPage?.FileType.ToString() ?? "";

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <value>The user.</value>
        protected string User { get; private set; }

        /// <summary>
        /// Gets the password.
        /// </summary>
        /// <value>The password.</value>
        protected string Password { get; private set; }

        #region Commands

        /// <summary>
        /// The _share command
        /// </summary>
        private readonly ICommand _shareCommand;

        /// <summary>
        /// The _page selected command
        /// </summary>
        private ICommand _pageSelectedCommand;

        /// <summary>
        /// Gets the share command.
        /// </summary>
        /// <value>The share command.</value>
        public ICommand ShareCommand => _shareCommand;

        /// <summary>
        /// Gets the page selected command.
        /// </summary>
        /// <value>The page selected command.</value>
        public ICommand PageSelectedCommand => _pageSelectedCommand;

        #endregion

        #region Protected properties
        /// <summary>
        /// Gets a value indicating whether to log the toolbar item selection automatically as a part of AnalyticsManager.ToolbarItemAsync invocation in ProcessOptionAsync.
        /// </summary>
        protected override bool AutoLogToolbarItem => false;
        #endregion

        #region Constructor
        /// <summary>
        /// FileUploadViewModel constructor.
        /// </summary>
        public FileUploadViewModel(Mobile.Application.Core.Services.IServicesFacade servicesFacade) : base(servicesFacade)
        {
            // Share goes through the command so menu and UI bindings follow the same OnShare
            // guard.
            this._shareCommand = new MvxCommand(this.OnShare);
            this._pageSelectedCommand = new MvxCommand<int>(OnPageSelected);
        }
        #endregion

        #region Public methods & Operators

        #region IMvxViewModel<FileUploadParameters> implementation

        /// <summary>
        /// Prepares the view model with the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Prepare(FileUploadParameters parameter)
        {
            // User and Password are kept for UploadLogsAsync, which passes them to the server
            // upload.
            User = parameter.User;
            Password = parameter.Password;
            // Writes the current Mode back into the parameter object, so the caller sees this view
            // model's mode.
            parameter.Mode = Mode;

            // Loading is started without awaiting, so Prepare returns while the file list is still
            // empty.
            this.DoWorkAsync(InitializeFileTypesAsync, TextSource.GetText("Message_Busy_Loading"));
        }

        #endregion

        #region Save & Recover API

        /// <summary>
        /// Saves the state to bundle.
        /// </summary>
        /// <param name="bundle">The bundle to store values</param>
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Must save all properties needed in Prepare method, to reload the ViewModel if application is closed in background,
            // but the password: the system may keep the bundle outside the app, so after the process is killed in the
            // background the driver types it again at the login.

            bundle.Data.Add("User", User);

            // Base state is saved after the local values; ReloadFromBundle restores base state
            // first and then these keys.
            base.SaveStateToBundle(bundle);
        }

        /// <summary>
        /// Reloads from state bundle.
        /// </summary>
        /// <param name="state">The bundle containing stored state.</param>
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // A missing key becomes an empty string, never null.
            User = state.GetValue("User", "");
            Password = state.GetValue("Password", "");
        }
        #endregion Save & Recover API
        #endregion

        #region Activation

        /// <summary>
        /// Initializes the view model.
        /// </summary>
        /// <returns></returns>
        public override async Task Initialize()
        {
            await base.Initialize();
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Initializes the file types.
        /// </summary>
        private async Task InitializeFileTypesAsync()
        {
            IList<FileTypeUploadViewModel> fileUploadTypes = new List<FileTypeUploadViewModel>();
            // The first await gets the singleton and the second gets the file map. One tab page is
            // built per file type, in the map's order.
            foreach (KeyValuePair<FileUploadTypeEnum, IEnumerable<IFileInfo>> item in await (await FileUploadList.Instance).GetFilesAsync())
            {
                // ToList takes a snapshot, so the page does not enumerate the storage query again.
                fileUploadTypes.Add(new FileTypeUploadViewModel(this, item.Key, item.Value.ToList()));
            }
            // The whole collection is replaced in one assignment, so the UI gets a single change
            // notification instead of one per item.
            FileUploadTypes = new ObservableCollection<FileTypeUploadViewModel>(fileUploadTypes);
        }
        #endregion

        #region Context menu management
        /// <summary>
        /// Creates the provided context commands.
        /// </summary>
        /// <returns></returns>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            IList<IOption> toret = base.CreateProvidedContextCommands();
            // Every option routes through ProcessOptionCommand, which dispatches on its id in
            // ProcessOptionAsync.
            toret.Add(new Option(Constants.OPTIONBASE_UNSELECTALLFILES, TextSource.GetText("Label_MenuItem_Common_UnselectAll"), ProcessOptionCommand));
            toret.Add(new Option(Constants.OPTIONBASE_SELECTALLFILES, TextSource.GetText("Label_MenuItem_Common_SelectAll"), ProcessOptionCommand));
            // requiredDelivery is set only on the send option.
            toret.Add(new Option(Constants.OPTIONBASE_SHARE, TextSource.GetText("Label_Button_SendToServer"), ProcessOptionCommand, requiredDelivery: true));
            return toret;
        }

        /// <summary>
        /// Updates the available context commands.
        /// </summary>
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
            // With no pages loaded, the options keep the state the base class gave them.
            if (CurrentPage != null)
            {
                // Send is active only while the current page has at least one selected file.
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_SHARE", o => o.IsActive = CurrentPage.SelectedFiles.Count() > 0);
                // Select all and unselect all are mutually exclusive; exactly one is active for
                // the current page.
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_UNSELECTALLFILES", o => o.IsActive = CurrentPage.AllFilesSelected);
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_SELECTALLFILES", o => o.IsActive = !CurrentPage.AllFilesSelected);
            }
        }
        #endregion

        #region Context menu item process
        /// <summary>
        /// Processes the option asynchronous.
        /// </summary>
        /// <param name="selectedOptionId">The selected option identifier.</param>
        /// <returns></returns>
        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            // Unknown ids fall through to the base handler. CurrentPage is assumed non-null here
            // because the select options are only enabled once a page exists.
            switch (selectedOptionId)
            {
                case "MENUITEMID_SELECTALLFILES":
                    CurrentPage.SelectAll();
                    break;

                case "MENUITEMID_UNSELECTALLFILES":
                    CurrentPage.UnselectAll();
                    break;

                case "MENUITEMID_SHARE":
                    this.ShareCommand.Execute(null);
                    break;
            }

            // Logged manually here because AutoLogToolbarItem is false, so the base class does not
            // log it again.
            await AnalyticsManager.ToolbarItemAsync(this, selectedOptionId, CurrentUploadType);

            return await base.ProcessOptionAsync(selectedOptionId);
        }
        #endregion

        #region Auxiliar methods
        /// <summary>
        /// Called when [page selected].
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        private void OnPageSelected(int pageIndex)
        {
            // A negative index from the pager is ignored, so CurrentPage never indexes with -1.
            if (pageIndex < 0)
            {
                return;
            }
            CurrentPageIndex = pageIndex;

            // Switching pages clears the selection on the newly shown page, so a send never uses
            // stale choices.
            CurrentPage?.UnselectAll();
        }

        /// <summary>
        /// Called when [share].
        /// </summary>
        private void OnShare()
        {
            // Uploads only when files are selected. An empty selection does nothing and shows no
            // busy indicator.
            if (CurrentPage.SelectedFiles != null && CurrentPage.SelectedFiles.Count() > 0)
            {
                this.DoWorkAsync(UploadLogsAsync, TextSource.GetText("Message_Busy_Processing"));
            }
        }

        /// <summary>
        /// Uploads the logs.
        /// </summary>
        private async Task UploadLogsAsync()
        {
            // Reads CurrentPage when the work runs, so it uses the page that is current at that
            // moment.
            await (await Mobile.Business.Logic.Sync.Synchronization.Instance).UploadFilesAsync(CurrentPage.FileType,
                CurrentPage.SelectedFiles, User, Password);
        }

        #endregion

        #region Menu options
        /// <summary>
        /// Updates the context options.
        /// </summary>
        public async Task UpdateContextOptionsAsync()
        {
            // The call is not awaited, so this method finishes before the options are refreshed.
            UpdateAvailableContextCommandsAsync();
        }
        #endregion

        #region Context menu navigation
        /// <summary>
        /// Closes this instance.
        /// </summary>
        public async Task Close()
        {
            // Closing always goes to login with empty parameters instead of going back.
            await this.NavigateAsync<LoginViewModel, LoginParameters>(new LoginParameters());
        }
        /// <summary>
        /// Gets the name of the view to use as part of app analytics
        /// </summary>
        /// <returns></returns>
        protected override Task<string> GetViewNameForAnalyticsAsync()
        {
            // The analytics view name is the upload type, or an empty string when there are no
            // pages.
            return Task.FromResult(CurrentUploadType);
        }
        #endregion
    }
}
