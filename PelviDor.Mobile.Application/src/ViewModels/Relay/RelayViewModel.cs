/*
 * Hosts a set of relay pages and tracks the current one, routing contextual menu commands, barcode
 * reads and notification refreshes to that page. Context options are not created at start:
 * Initialize runs the base, then the subclass's InitializeRelayAsync for InitMessageType, which is
 * where pages are added to RelaySubsets, and only then builds the contextual options so each
 * page's commands can be merged in. The download subscription lives only while the view is shown.
 * InitMessageType survives state saving as its enum name in the bundle.
 */
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Application.Core.Extensions;
using MvvmCross.ViewModels;
using JalvaNex.Plugins.Notification.Core;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.ViewModels.Relay
{
    public abstract class RelayViewModel<TParent> : PelviDorViewModel where TParent : PelviDorViewModel
    {
        /// <summary>
        /// Controlled mode together with CreateContextualOptionsOnStart being false lets Initialize
        /// build the options itself once the pages exist.
        /// </summary>
        public override ContextualMenuInitializationModeEnum ContextualMenuInitializationMode =>
            ContextualMenuInitializationModeEnum.Controlled;

        protected override bool CreateContextualOptionsOnStart => false;

        private readonly ObservableCollection<RelaySubsetViewModel<TParent>> _relaySubsets = new ObservableCollection<RelaySubsetViewModel<TParent>>();
        public ObservableCollection<RelaySubsetViewModel<TParent>> RelaySubsets => _relaySubsets;

        /// <summary>
        /// CurrentPageIndex and CurrentPage are separate properties; setting one here does not
        /// change the other.
        /// </summary>
        private int _currentPageIndex;
        public int CurrentPageIndex
        {
            get => _currentPageIndex;
            set
            {
                if (_currentPageIndex != value)
                {
                    _currentPageIndex = value;
                    RaisePropertyChanged(() => CurrentPageIndex);
                }
            }
        }

        private RelaySubsetViewModel<TParent> _currentPage;
        public RelaySubsetViewModel<TParent> CurrentPage
        {
            get => _currentPage;
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    RaisePropertyChanged(() => CurrentPage);
                    // Every page change logs a view switch to analytics, whose view name is the
                    // new page's presentation key.
                    LogPageChangeAsync();
                }
            }
        }

        [DependsOn("CurrentPage", false)]
        public string CurrentPageTitle => CurrentPage != null ? CurrentPage.PageTitle : "";

        private readonly ICommand _pageSelectedCommand;
        /// <summary>
        /// Must be set before Initialize, which passes it to InitializeRelayAsync to choose the
        /// pages to build.
        /// </summary>
        public MessageTypeEnum InitMessageType { get; set; }

        public ICommand PageSelectedCommand => _pageSelectedCommand;
        private SubscriptionToken _messagesDownloadedToken;
        private SubscriptionToken _usualExpressionSelectedToken;

        public RelayViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            _pageSelectedCommand = new MvxCommand<int>(OnPageSelected);
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            await InitializeRelayAsync(InitMessageType);
            await CreateContextualOptionsAsync();
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Stored as the enum member's name; ReloadFromBundle parses the same name back into
            // the enum.
            bundle.Data.Add("InitMessageType", InitMessageType.ToString());
            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            InitMessageType = (MessageTypeEnum)Enum.Parse(typeof(MessageTypeEnum), state.GetValue("InitMessageType", ""));
        }

        protected abstract Task InitializeRelayAsync(MessageTypeEnum messageType);

        public override void CreateAvailableContextCommands()
        {
            base.CreateAvailableContextCommands();
            // Each page builds its own command set after the parent's, so
            // CreateProvidedContextCommands can merge them.
            foreach (RelaySubsetViewModel<TParent> relayVm in RelaySubsets)
            {
                relayVm.CreateAvailableContextCommands();
            }
        }

        /// <summary>
        /// Page commands are appended only if no option with the same Id is already in the list, so
        /// the first occurrence wins. Example: base gives A, page one gives A and B, page two gives
        /// B and C; the result is A, B, C.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            IList<IOption> options = base.CreateProvidedContextCommands();
            if (RelaySubsets != null)
            {
                foreach (RelaySubsetViewModel<TParent> relayVm in RelaySubsets)
                {
                    if (relayVm.ProvidedContextCommands != null)
                    {
                        IEnumerable<IOption> uniqueCommands = relayVm.ProvidedContextCommands.Where(co => !options.Any(op => co.Id == op.Id)).ToList();
                        options.SafeAddRange(uniqueCommands);
                    }
                }
            }
            return options;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
            if (CurrentPage != null && CurrentPage.AvailableContextCommands != null)
            {
                // The page refreshes its own options first, so the IsActive and Text copied below
                // are current.
                CurrentPage.UpdateAvailableContextCommands();
                foreach (IOption option in CurrentPage.AvailableContextCommands)
                {
                    // Options are matched by Id; a page option with no counterpart in the parent's
                    // list is ignored.
                    IOption targetOption = AvailableContextCommands.SafeFirstOrDefault(op => op.Id == option.Id);

                    if (targetOption != null)
                    {
                        // A merged option is active only when the page has it active and the
                        // options menu is not visible; its text always follows the page.
                        targetOption.IsActive = !IsMenuOptionsVisible && option.IsActive;
                        targetOption.Text = option.Text;
                    }
                }
            }
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            // Ids handled here return true; any other Id is passed to the base, whose result is
            // returned.
            switch (selectedOptionId)
            {
                case "MENUITEMID_BARCODE":
                    BarcodeToggleCommand.Execute(null);
                    break;
                // Reading all messages and accepting all share the same action on the current
                // page.
                case "MENUITEMID_READALLMESSAGES":
                case "MENUITEMID_ACCEPTALL":
                    if (CurrentPage != null)
                        await CurrentPage.MarkAllAsReadAsync();
                    break;
                case "MENUITEMID_DELETEREADMESSAGES":
                    await DeleteReadAsync();
                    break;
                case "MENUITEMID_DELETESELECTED":
                    await DeleteSelectedAsync();
                    break;
                case "MENUITEMID_USUALEXPRESSIONS":
                    await ShowUsualExpressionsAsync();
                    break;
                default:
                    return await base.ProcessOptionAsync(selectedOptionId);
            }

            return true;
        }

        /// <summary>
        /// The driver picks one of the current page's usual expressions from a list
        /// (<see cref="ListPickerViewModel"/>); the one picked is added to the page's new relay.
        /// </summary>
        private async Task ShowUsualExpressionsAsync()
        {
            if (CurrentPage == null)
            {
                return;
            }

            var expressions = await CurrentPage.GetUsualExpressionsAsync();

            // Subscribes only if no subscription is pending; the handler clears the token, so the
            // next opening of the picker subscribes again.
            if (_usualExpressionSelectedToken == null)
            {
                _usualExpressionSelectedToken = NotificationManager.Subscribe<NotificationOptionSelectedMessage>(OnUsualExpressionSelectedAsync, ViewModelContext);
            }

            // The page's expressions go to the picker as JSON of key/value pairs, and the same
            // ViewModelContext is given to both the subscription and the picker.
            await NavigateAsync<ListPickerViewModel, ListPickerParameters>(new ListPickerParameters
            {
                Mode = InitializeModeEnum.StandAlone,
                JsonAvailOptions = JsonConverter.SerializeObject(expressions),
                Title = TextSource.GetText(Constants.OPTIONBASE_USUALEXPRESSIONS.ResourceKey),
                Context = ViewModelContext
            });
        }

        private Task OnUsualExpressionSelectedAsync(NotificationOptionSelectedMessage message)
        {
            // Unsubscribing on the first message makes the subscription one-shot per opening of
            // the picker.
            NotificationManager.Unsubscribe(_usualExpressionSelectedToken);
            _usualExpressionSelectedToken = null;

            if (CurrentPage != null)
            {
                // The picked option's Value is appended, not substituted: a draft "Late " plus the
                // value "ok" becomes "Late ok".
                CurrentPage.NewRelayBody += message.Option.Value;
            }

            return Task.FromResult(true);
        }

        protected override Task ProcessBarcodeReaderResultAsync(string barcodeText, JalvaNex.Plugins.Barcode.Common.SymbologyEnum symbology)
        {
            // Empty reads are ignored, and text is added only on a page whose presentation allows
            // creating new relays.
            if (!string.IsNullOrEmpty(barcodeText) && CurrentPage.Presentation.CanCreateNew)
            {
                // Only the service number taken from the barcode text is appended to the draft.
                CurrentPage.NewRelayBody += GetServiceNumberFromBarcode(barcodeText);
            }
            return Task.FromResult(true);
        }

        protected virtual void OnPageSelected(int pageIndex)
        {
            // Refreshes whatever CurrentPage holds when the command runs, then the context
            // commands.
            if (CurrentPage != null)
            {
                CurrentPage.UpdateSubsetList();
            }
            UpdateAvailableContextCommandsAsync();
        }

        protected override void OnHome()
        {
            OnGoToMain();
        }

        protected virtual Task OnMessagesDownloadedAsync(NotificationMessagesChangedMessage msg)
        {
            // Only the current page's list and counters are refreshed; other pages get a fresh
            // list through UpdateSubsetList when selected.
            if (CurrentPage != null)
            {
                CurrentPage.UpdateSubsetList();
                CurrentPage.UpdateCounters();
            }
            return UpdateAvailableContextCommandsAsync();
        }

        // Update lists and counters when a notification refresh message is received
        private Task OnPushRefreshMessage(NotificationPushRefreshMessage msg)
        {
            if (CurrentPage != null)
            {
                CurrentPage.UpdateSubsetList();
                CurrentPage.UpdateCounters();
            }
            return UpdateAvailableContextCommandsAsync();
        }

        protected override async Task OnViewShownAsync()
        {
            await base.OnViewShownAsync();
            // Subscriptions are made each time the view is shown; the download token is kept so
            // OnViewHidden can remove it.
            _messagesDownloadedToken = SubscribeNotificationMessagesDownloadedMessage();
            SubscribeEvent<NotificationPushRefreshMessage>(OnPushRefreshMessage);
        }

        /// <summary>
        /// Subclasses choose the downloaded-messages subscription and return its token, which is
        /// unsubscribed when the view hides.
        /// </summary>
        protected abstract SubscriptionToken SubscribeNotificationMessagesDownloadedMessage();

        protected override void OnViewHidden()
        {
            base.OnViewHidden();
            if (_messagesDownloadedToken != null)
            {
                NotificationManager.Unsubscribe(_messagesDownloadedToken);
                _messagesDownloadedToken = null;
            }
        }

        /// <summary>
        /// No-op by default; ProcessOptionAsync calls it for the delete-selected option.
        /// </summary>
        public virtual Task DeleteSelectedAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// No-op by default; ProcessOptionAsync calls it for the delete-read option.
        /// </summary>
        public virtual Task DeleteReadAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Unlike the notification handlers, this and UpdateAllSubsetsLists touch every page, not
        /// just the current one.
        /// </summary>
        public void UpdateAllCounters()
        {
            foreach (RelaySubsetViewModel<TParent> subsetVM in RelaySubsets)
            {
                subsetVM.UpdateCounters();
            }
        }

        public void UpdateAllSubsetsLists()
        {
            foreach (RelaySubsetViewModel<TParent> subsetVM in RelaySubsets)
            {
                subsetVM.UpdateSubsetList();
            }
        }

        private async Task LogPageChangeAsync()
        {
            await AnalyticsManager.ViewSwitchedAsync(this, await GetViewNameForAnalyticsAsync(), await GetHintForAnalyticsAsync());
        }

        protected override Task<string> GetViewNameForAnalyticsAsync()
        {
            // The view name is the current page's presentation key as text, or null when there is
            // no page or presentation.
            return Task.FromResult(CurrentPage?.Presentation?.Key.ToString());
        }
    }
}
