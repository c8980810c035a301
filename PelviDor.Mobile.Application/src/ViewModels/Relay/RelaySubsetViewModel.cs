/*
 * Abstract base for one page of relays that a parent relay view model shows, built around a
 * RelaySubsetPresentation that supplies the page title and the relay list. It keeps the relays the
 * user has selected and the draft of a new relay: body text and recipient choice. The counter
 * texts are computed from the presentation's flat relay list, and bindings only reread them when
 * UpdateCounters raises their change notifications. Subclasses decide how the list is refreshed,
 * what selecting a relay does and how every relay is marked read. The parent drives
 * MarkAllAsReadAsync, UpdateSubsetList and UpdateCounters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using JalvaNex.Libraries.Core.Attributes;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Relay;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Presentation.Logic.Views.Relays;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using PelviDor.Mobile.Business.Entities.Messaging;

namespace PelviDor.Mobile.Application.ViewModels.Relay
{
    public abstract class RelaySubsetViewModel<T> : PelviDorChildViewModel<T> where T : PelviDorViewModel
    {
        private ObservableCollection<RelayPresentation> _selectedRelays = new ObservableCollection<RelayPresentation>();
        /// <summary>
        /// The new modifier hides an inherited SelectedRelays member, so code that holds this
        /// object as its base type reaches that member, not this collection.
        /// </summary>
        [PropagateCollectionChange]
        public new ObservableCollection<RelayPresentation> SelectedRelays
        {
            get => _selectedRelays;
            set
            {
                if (_selectedRelays != value)
                {
                    _selectedRelays = value;
                    RaisePropertyChanged(() => SelectedRelays);
                }
            }
        }

        public bool SingleSelection => false;

        private readonly string _pageTitle;
        public override string PageTitle => _pageTitle;

        private readonly RelaySubsetPresentation _presentation;
        public RelaySubsetPresentation Presentation => _presentation;

        /// <summary>
        /// False when there is no presentation or no flat list, so MarkAllAsReadAsync does nothing
        /// in that case.
        /// </summary>
        protected bool HasUnreadRelays
        {
            get
            {
                if (Presentation != null && Presentation.RelaysFlatList != null)
                {
                    return Presentation.RelaysFlatList.Any(r => !r.IsRead);
                }

                return false;
            }
        }
            
        /// <summary>
        /// Label text followed by the number of relays, for example the label and " 5" for five
        /// relays; a missing presentation or list gives 0.
        /// </summary>
        public string TotalRelaysFormatted => $"{TextSource.GetText("Label_Item_Relays_AllRelays")} {Presentation?.RelaysFlatList?.Count ?? 0}";

        /// <summary>
        /// Counts only relays flagged IsFromToday; virtual so a page can count something else, as
        /// TaskTypeViewModel does for overdue tasks.
        /// </summary>
        public virtual string SpecialRelaysCounterFormatted => $"{TextSource.GetText("Label_Item_Relays_TodayRelays")} {Presentation?.RelaysFlatList?.Count(r => r.IsFromToday) ?? 0}";

        private string _newRelayBody;
        public string NewRelayBody
        {
            get => _newRelayBody;
            set
            {
                if (_newRelayBody != value)
                {
                    _newRelayBody = value;
                    RaisePropertyChanged(() => NewRelayBody);
                }
            }
        }

        private ObservableCollection<NewRelayRecipient> _newRelayRecipients = new ObservableCollection<NewRelayRecipient>();
        public ObservableCollection<NewRelayRecipient> NewRelayRecipients
        {
            get => _newRelayRecipients;
            set
            {
                if (_newRelayRecipients != value)
                {
                    _newRelayRecipients = value;
                    RaisePropertyChanged(() => NewRelayRecipients);
                }
            }
        }

        private NewRelayRecipient _selectedNewRelayRecipient;
        public NewRelayRecipient SelectedNewRelayRecipient
        {
            get => _selectedNewRelayRecipient;
            set
            {
                if (_selectedNewRelayRecipient != value)
                {
                    _selectedNewRelayRecipient = value;
                    RaisePropertyChanged(() => SelectedNewRelayRecipient);
                }
            }
        }

        private readonly ICommand _relaySelectedCommand;
        public ICommand RelaySelectedCommand => _relaySelectedCommand;

        private readonly ICommand _relayCreatedCommand;
        public ICommand RelayCreatedCommand => _relayCreatedCommand;

        /// <summary>
        /// The page title is taken from the subset once here and does not follow later changes to
        /// the subset.
        /// </summary>
        public RelaySubsetViewModel(T parent, RelaySubsetPresentation subset) : base(parent)
        {
            if (subset == null)
            {
                throw new ArgumentNullException("subset");
            }

            _presentation = subset;
            _pageTitle = subset.Title;
            _relaySelectedCommand = new MvxAsyncCommand<RelayPresentation>(OnRelaySelectedAsync);
            _relayCreatedCommand = new MvxAsyncCommand(OnRelayCreatedAsync);

            // The recipient list always starts with two entries, and the first, built with false,
            // is preselected.
            _newRelayRecipients.Add(new NewRelayRecipient(TextSource.GetText("Label_ToggleButton_All"), false));
            _newRelayRecipients.Add(new NewRelayRecipient(TextSource.GetText("Label_ToggleButton_MyFranchise"), true));
            SelectedNewRelayRecipient = _newRelayRecipients.FirstOrDefault();
        }

        /// <summary>
        /// Default does nothing and completes at once; RelayCreatedCommand runs this, so subclasses
        /// override it to act on a created relay.
        /// </summary>
        protected virtual Task OnRelayCreatedAsync()
        {
            return Task.FromResult(true);
        }

        public async Task MarkAllAsReadAsync()
        {
            // Calls into the subclass only when at least one relay is unread, so
            // DoMarkAllAsReadAsync never runs on an all-read or empty list.
            if (HasUnreadRelays)
            {
                await DoMarkAllAsReadAsync();
            }
        }

        /// <summary>
        /// The counter properties are computed on each read, so this is what makes the view pick up
        /// new counts after the list changes.
        /// </summary>
        public void UpdateCounters()
        {
            RaisePropertyChanged(() => TotalRelaysFormatted);
            RaisePropertyChanged(() => SpecialRelaysCounterFormatted);
        }

#pragma warning disable CS0108
        [DependsOn("SelectedRelays", false)]
#pragma warning restore CS0108
        public void UpdateParentContextOptions()
        {
            // The advanced-options message is published only while something is selected; the
            // parent's context commands are refreshed in either case.
            if (SelectedRelays != null && SelectedRelays.Count() > 0)
            {
                NotificationManager.PublishAsync(new NotificationShowAdvanceOptionMessage(this));
            }

            Parent.UpdateAvailableContextCommandsAsync();
        }

        public abstract void UpdateSubsetList();

        /// <summary>
        /// The usual expressions the driver may add to a new relay of this page (none here).
        /// </summary>
        public virtual Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync()
        {
            // A new empty list on every call; the parent serialises whatever is returned into the
            // usual-expressions picker.
            return Task.FromResult<IList<KeyValuePair<string, string>>>(new List<KeyValuePair<string, string>>());
        }

        /// <summary>
        /// No-op by default; TaskTypeViewModel overrides it to update overdue tasks.
        /// </summary>
        public virtual Task UpdateOverdueRelaysAsync(IEnumerable<Message> overdueRelays)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Run by RelaySelectedCommand with the relay the user picked.
        /// </summary>
        protected abstract Task OnRelaySelectedAsync(RelayPresentation relay);

        protected abstract Task DoMarkAllAsReadAsync();
    }
}
