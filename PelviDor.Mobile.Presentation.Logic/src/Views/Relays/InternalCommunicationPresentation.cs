/*
 * Builds grouped relay lists for message screens. Subclasses supply the message logic, turn each
 * Message into a RelayPresentation, and override GetSubsetsAsync, usually calling
 * GetSubsetPresentationAsync. That method sorts relays into date groups and keeps each group's
 * expanded flag from the previous Subsets. InitializeAsync subscribes to the messages-downloaded
 * notification. Each download then rebuilds Subsets and publishes a messages-changed notification
 * in this presentation's context. InsertRelayInTodayGroup adds one relay to an existing subset
 * without a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Exceptions;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross;

namespace PelviDor.Mobile.Presentation.Logic.Views.Relays
{
    public abstract class InternalCommunicationPresentation : PresentationBase
    {
        #region Constants

        /// <summary>
        /// Key format for the day groups before yesterday and after today or tomorrow: full weekday
        /// name, two-digit day and abbreviated month, in the current culture. Relays on the same
        /// calendar day share one key and so one group.
        /// </summary>
        private const string MiscGroupsDateFormat = "dddd dd MMM";

        #endregion

        #region Fields

        /// <summary>
        /// Kept so that a repeated InitializeAsync can unsubscribe the old handler first; otherwise
        /// each download would trigger a rebuild once per initialization.
        /// </summary>
        private SubscriptionToken _messagesDownloadToken;

        #region Factory references

        private IAsyncLoadableFactory<IUsualExpressionsManager> _usualExpressionsFactory;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// While new subsets are being built, this still holds the previous list, and
        /// MergeCurrentExpandedState copies expanded flags from it.
        /// </summary>
        public IList<RelaySubsetPresentation> Subsets { get; set; }

        protected MessageBaseClass MessageLogic { get; private set; }

        #region Public properties

        #region Configurable presentation

        /// <summary>
        /// Gets a value indicating whether the tomorrow relays subset should be displayed or not.
        /// </summary>
        protected virtual bool ShowTomorrowRelays => true;

        #endregion

        #endregion

        #region Factory references

        /// <summary>
        /// Resolved from the IoC container on first access and cached in the field.
        /// </summary>
        protected IAsyncLoadableFactory<IUsualExpressionsManager> UsualExpressionsFactory => 
            _usualExpressionsFactory ?? (_usualExpressionsFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IUsualExpressionsManager>>());
        
        #endregion

        #endregion

        #region Constructors

        public InternalCommunicationPresentation(string context) : base(context)
        { }

        #endregion

        #region PresentationBase

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            MessageLogic = GetMessageLogic();

            if (_messagesDownloadToken != null)
            {
                NotificationService.Unsubscribe(_messagesDownloadToken);
            }

            _messagesDownloadToken = NotificationService.Subscribe<NotificationMessagesDownloadedMessage>(OnMessagesDownloadedAsync);

            Subsets = await GetSubsetsAsync();
        }

        #endregion

        #region Methods

        #region Protected methods

        /// <summary>
        /// By default there are no subsets. Both InitializeAsync and every download assign this
        /// result to Subsets.
        /// </summary>
        protected virtual Task<IList<RelaySubsetPresentation>> GetSubsetsAsync()
        {
            return Task.FromResult<IList<RelaySubsetPresentation>>(new List<RelaySubsetPresentation>());
        }

        /// <summary>
        /// Awaits GetPresentationAsync for each message in turn, then fills Relays with date
        /// groups. The order of the AddGroupToSubset calls fixes the group order: older days,
        /// yesterday, today, tomorrow, later days.
        /// </summary>
        protected async Task<RelaySubsetPresentation> GetSubsetPresentationAsync(IEnumerable<Message> messagesList,
            MessageTypeEnum subsetType, bool canCreateNew)
        {
            var subsetPresentation = new RelaySubsetPresentation()
            {
                Key = subsetType, Title = subsetType.GetStringVal(), CanCreateNew = canCreateNew, Relays = new ObservableCollection<GroupItem<RelayPresentation>>()
            };

            var relaysList = new List<RelayPresentation>();
            foreach (var message in messagesList)
            {
                relaysList.Add(await GetPresentationAsync(message));
            }

            DateTime currentDate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);
            // Example with today as day 10: a relay on day 8 is before day 9, so it gets a group
            // keyed by its own formatted date. In the last call, a relay on day 12 is after the
            // comparer day 11. With ShowTomorrowRelays false the comparer is day 10, so a day-11
            // relay also lands there.
            AddGroupToSubset(subsetPresentation, relaysList, relay => relay.Date.Date < currentDate.Date.AddDays(-1), relay => relay.Date.ToString(MiscGroupsDateFormat));
            AddGroupToSubset(subsetPresentation, relaysList, relay => relay.IsFromYesterday,
                relay => TextSource.GetText("Label_Item_Group_Date_Yesterday"));
            AddGroupToSubset(subsetPresentation, relaysList, relay => relay.IsFromToday,
                relay => TextSource.GetText("Label_Item_Group_Date_Today"), g => GetTodayGroupPresentation(g.ToList(), g.Key));

            if (ShowTomorrowRelays)
            {
                AddGroupToSubset(subsetPresentation, relaysList, relay => relay.IsFromTomorrow,
                    relay => TextSource.GetText("Label_Item_Group_Date_Tomorrow"));
            }

            AddGroupToSubset(subsetPresentation, relaysList, relay =>
            {
                DateTime comparer = ShowTomorrowRelays ? currentDate.AddDays(1) : currentDate;
                return relay.Date.Date > comparer.Date;
            }, relay => relay.Date.ToString(MiscGroupsDateFormat));

            // Runs before the caller replaces Subsets, so the old groups are still there to copy
            // from.
            MergeCurrentExpandedState(subsetPresentation);

            return subsetPresentation;
        }

        /// <summary>
        /// Sorting by date happens before GroupBy, so both groups and their items come out in date
        /// order. Without a select function, each group becomes a GroupItem whose id and title are
        /// both the key.
        /// </summary>
        private void AddGroupToSubset(RelaySubsetPresentation relaysSubset, List<RelayPresentation> relaysFlatList, Func<RelayPresentation, bool> wherePredicate,
            Func<RelayPresentation, string> groupByPredicate, Func<IGrouping<string, RelayPresentation>, GroupItem<RelayPresentation>> selectPredicate = null)
        {
            var grouping =
                relaysFlatList.Where(wherePredicate).OrderBy(r => r.Date).GroupBy(groupByPredicate);
            if (selectPredicate != null) // Has selection predicate (is not directly a subsection of the overall list)
            {
                relaysSubset.Relays.SafeAddRange(grouping.Select(selectPredicate));
            }
            else // Directly get the list to create the group
            {
                relaysSubset.Relays.SafeAddRange(grouping.Select(g => new GroupItem<RelayPresentation>(g.Key, g.Key, g.ToList())));
            }
        }

        private void MergeCurrentExpandedState(RelaySubsetPresentation subsetPresentation)
        {
            if (subsetPresentation == null || subsetPresentation.Relays.IsNullOrEmpty())
            {
                return;
            }

            foreach (var group in subsetPresentation.Relays)
            {
                // Matches on subset Key, then on group Id. Since Ids are formatted dates or
                // translated labels, a group without a match keeps the expanded value it was
                // created with.
                var expandedGroup = Subsets?.FirstOrDefault(s => s.Key == subsetPresentation.Key)
                    ?.Relays?.FirstOrDefault(g => g.Id == group.Id);
                if (expandedGroup != null)
                {
                    group.IsExpanded = expandedGroup.IsExpanded;
                }
            }
        }
        
        /// <summary>
        /// An existing today group gets the relay appended at the end of its children, with no
        /// re-sort.
        /// </summary>
        protected void InsertRelayInTodayGroup(RelaySubsetPresentation subset, RelayPresentation relay)
        {
            if (subset == null)
            {
                return;
            }

            // Try get the group. Group Id is the translated Today text.
            GroupItem<RelayPresentation> todayGroup = subset.Relays
                .SafeFirstOrDefault(g => g.Id == TextSource.GetText("Label_Item_Group_Date_Today"));

            // If group exists...
            if (todayGroup != null)
            {
                todayGroup.ChildrenAsObservable.Add(relay);
                return; // DONE
            }

            // Group doesn't exist. Create a new one for Today, sorted and select position.

            todayGroup = GetTodayGroupPresentation(new List<RelayPresentation>() { relay });
            // The new today group goes after the last group holding any earlier relay, or first if
            // there is none. Example: with groups [older day, Yesterday], a relay from today puts
            // it at index 2.
            var prevGroup = subset.Relays.LastOrDefault(g => g.ChildrenAsObservable.Any(r => r.Date < relay.Date));
            
            var position = prevGroup != null ? subset.Relays.SafeIndexOf(prevGroup) + 1 : 0;

            subset.Relays.Insert(position, todayGroup);
        }

        #region Virtual methods

        public virtual Task MarkAsReadAsync(RelayPresentation relay, MessageTypeEnum subsetKey)
        {
            return Task.FromResult(true);
        }

        public virtual Task MarkAllAsReadAsync(MessageTypeEnum subsetKey)
        {
            return Task.FromResult(true);
        }

        #endregion

        #region Abstract methods

        protected abstract MessageBaseClass GetMessageLogic();

        protected abstract Task<RelayPresentation> GetPresentationAsync(Message message);

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Rebuilds every subset, then tells listeners in this context that messages changed, with
        /// no payload.
        /// </summary>
        private async Task OnMessagesDownloadedAsync(NotificationMessagesDownloadedMessage message)
        {
            Subsets = await GetSubsetsAsync();

            // Publish the message.
            await NotificationService.PublishAsync(new NotificationMessagesChangedMessage(null), Context);
        }

        private GroupItem<RelayPresentation> GetTodayGroupPresentation(IEnumerable<RelayPresentation> relays,
            string groupId = "")
        {
            // The empty default falls back to the translated Today label, the same id that
            // InsertRelayInTodayGroup searches for.
            if (groupId.IsNullOrEmpty())
            {
                // Group id is Today text
                groupId = TextSource.GetText("Label_Item_Group_Date_Today");
            }

            return new GroupItem<RelayPresentation>(groupId, groupId, relays)
            {
                IsInitiallyExpanded = true,
                IsExpanded = true
            };
        }

        #endregion

        #endregion
    }
}
