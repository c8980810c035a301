/*
 * Builds the internal-messages screen's two relay lists from the shared messages list, and passes
 * send, mark-read and delete actions to the InternalMessage business logic before it edits the
 * on-screen groups. GetSubsetsAsync loads the PENDIENTES messages once and splits them into a
 * pending subset and a subset filtered to RECIBIDO state. GetPresentationAsync turns each message
 * into a relay and picks its icon from the message's classification. Actions that change a message
 * call ProcessActionAsync first and then edit Subsets in place, matching relays by UID across
 * every subset and dropping groups left empty. Send results go out through
 * PublishSubmitMessageAsync, and cancel goes out as a notification on Context.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Business.Entities.Messaging;
using System;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Business.Logic.Common;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;

namespace PelviDor.Mobile.Presentation.Logic.Views.Relays
{
    public class InternalMessagesPresentation : InternalCommunicationPresentation
    {
        /// <summary>
        /// Null when MessageLogic is not an InternalMessage; GetSubsetsAsync then returns no
        /// subsets, and SetRelayImageInfoAsync skips the classification lookup.
        /// </summary>
        public InternalMessage TypedMessageLogic => MessageLogic as InternalMessage;
        protected override bool ShowTomorrowRelays => false;

        /// <summary>
        /// Maps the index from GetClassificationAsync to an image resource name; any index other
        /// than 0 or 1 leaves RelayImageResourcePath as the empty string set in
        /// GetPresentationAsync.
        /// </summary>
        private Dictionary<int, string> _messagesImageMapping = new Dictionary<int, string>
        {
            { 0, "ic_list_message_right" },
			{ 1, "ic_list_message_left" }
		};


        public InternalMessagesPresentation(string context) : base(context)
        {
        }



        protected override async Task<IList<RelaySubsetPresentation>> GetSubsetsAsync()
        {
            if (TypedMessageLogic == null)
            {
                return new List<RelaySubsetPresentation>();
            }

            var subSets = new List<RelaySubsetPresentation>();

            // One fetched list feeds both subsets: the first gets every pending message and the
            // second only those in RECIBIDO state, so a RECIBIDO message is passed to both.
            var messagesList = await GetMessagesAsync();
            var subsetPending = await GetSubsetPresentationAsync(messagesList, MessageTypeEnum.PENDIENTES, true);
            subSets.Add(subsetPending);

            var subsetRead = await GetSubsetPresentationAsync
                (
                    messagesList.Where(m => m.State == MessageStateEnum.RECIBIDO), 
                    MessageTypeEnum.LEIDOS, 
                    false
                );

            subSets.Add(subsetRead);

            return subSets;
        }



        protected override async Task<RelayPresentation> GetPresentationAsync(Message message)
        {
            // Taken once, so the overdue, today, tomorrow and yesterday flags all compare against
            // the same instant.
            var todaysDate = DateTime.Now.GetCurrentDateTime();

            // A missing message date becomes DateTime.MinValue through GetValueOrDefault. The
            // sender fills Subject and the notes fill Reply, and IsRead is true only for LEIDO
            // state.
            var presentation = new RelayPresentation
            {
                Date = MessageLogic.GetMessageDate(message).GetValueOrDefault(),
                Subject = message.Sender,
                Body = message.MessageText,
                Reply = message.Notes,
                UID = message.MessagePK,
                RelayImageResourcePath = "",
                IsRead = (message.State == MessageStateEnum.LEIDO),
                IsOverdue = MessageLogic.IsOverdue(message, todaysDate),
                IsFromToday = MessageLogic.IsTodayMessage(message, todaysDate),
                IsFromTomorrow = MessageLogic.IsTomorrowMessage(message, todaysDate),
                IsFromYesterday = MessageLogic.IsYesterdayMessage(message, todaysDate),
            };

            // Runs after the object is built because it may replace the empty image path with a
            // mapped resource name.
            await SetRelayImageInfoAsync(presentation, message);

            return presentation;
        }



        #region Actions from GUI

        public async Task AddNewMessageAsync(NewMessagePresentation message)
        {
            // A null message or an empty body is rejected before anything is built or sent.
            if (message == null || string.IsNullOrEmpty(message.Body))
            {
                await PublishSubmitMessageAsync(SubmitResultEnum.Error, TextSource.GetText("Common_UnableToSubmit"));
                return;
            }

            try
            {
                // MessagePK is a fresh GUID string that also becomes the relay's UID, which
                // MarkAsReadAsync and the deletes use to find it. State LEIDO makes the new relay
                // show as read, and Recipient follows the SendToMyFranchise toggle.
                var msg = new Message
                {
                    Date = DateTime.Now.GetCurrentDateTime(),
                    DueDate = DateTime.Now.GetCurrentDateTime(),
                    Kind = "Tipcódigo: Funcionalidad desconocida en Sv",
                    MessageID = -1,
                    MessagePK = Guid.NewGuid().ToString(),
                    MessageText = message.Body,
                    MessageType = MessageTypeEnum.PENDIENTES,
                    Notes = "Observaciones: Funcionalidad desconocida en Sv",
                    Recipient = message.SendToMyFranchise ? "00000" : "",
                    RecordUID = Guid.NewGuid(),
                    Sender = LoggedUser.User.Username,
                    Source = MessageSourceEnum.MM,
                    State = MessageStateEnum.LEIDO,
                    Subject = "Asunto: Funcionalidad desconocida en Sv"
                };

                // The send happens before any list is touched, so a send that throws goes straight
                // to the catch block with the screen unchanged.
                await TypedMessageLogic.ProcessActionAsync(MessageActionsEnum.SEND, msg);

                var relay = await GetPresentationAsync(msg);
                //Place it in the proper position in the list
                var group = Subsets.SafeFirstOrDefault(s => s.Key == MessageTypeEnum.PENDIENTES);
                // Only the pending subset receives the new relay.
                InsertRelayInTodayGroup(group, relay);
            }
            catch (Exception ex)
            {
                // A failure while building, sending or inserting is logged and reported as an
                // error, and the return skips the Concluded result.
                await LoggingManager.Instance.ErrorAsync("InternalMessagePresentation.TrySubmit", ex);
                await PublishSubmitMessageAsync(SubmitResultEnum.Error, TextSource.GetText("Common_UnableToSubmit"));
                return;
            }

            
            // Reached only when no exception occurred.
            await PublishSubmitMessageAsync(SubmitResultEnum.Concluded, "");
        }


        public Task TryCancelAsync(bool gotoMain, bool isNewMessageMode = false)
        {
            // Only new-message mode reaches the base cancel; otherwise the task completes at once
            // with true and nothing is cancelled.
            return isNewMessageMode
                ? base.TryCancelAsync(gotoMain)
                : Task.FromResult(true);
        }



        public override async Task MarkAsReadAsync(RelayPresentation relay, MessageTypeEnum subsetKey)
        {
            // The relay is resolved back to its stored message by UID; an unknown UID leaves both
            // the message and the relay untouched.
            var messageList = await MessagesList.Instance;
            var message = await messageList.GetMessageAsync(relay.UID);
            if (message == null)
            {
                return;
            }

            await TypedMessageLogic.ProcessActionAsync(MessageActionsEnum.MARK_READ, message);

            // Only the passed relay object is updated here; entries with the same UID in the other
            // subsets are handled by the loop below.
            relay.IsRead = true;

            // In each other subset, the entry with the same UID is marked read when the action
            // came from LEIDOS and removed otherwise. Example: marking from PENDIENTES removes the
            // matching entry from LEIDOS, and a group left with no children is then dropped.
            foreach (var subset in Subsets.Where(s => s.Key != subsetKey))
            {
                subset.Relays.SafeForEach
                (
                    g =>
                    {
                        var element = g.ChildrenAsObservable.SafeFirstOrDefault(r => r.UID == relay.UID);
                        if (element == null)
                        {
                            return;
                        }

                        if (subsetKey == MessageTypeEnum.LEIDOS)
                        {
                            element.IsRead = true;
                        }
                        else
                        {
                            g.ChildrenAsObservable.Remove(element);
                        }
                    }
                );

                subset.Relays.RemoveAll(g => g.ChildrenAsObservable.IsNullOrEmpty());
            }
        }



        public override async Task MarkAllAsReadAsync(MessageTypeEnum subsetKey)
        {
            var subset = Subsets.FirstOrDefault(s => s.Key == subsetKey);
            if (subset == null)
            {
                return;
            }

            // RelaysFlatList returns a fresh list copy, so the sequential MarkAsReadAsync calls
            // run over a stable snapshot while they remove entries from other subsets.
            foreach (var relay in subset.RelaysFlatList)
            {
                await MarkAsReadAsync(relay, subsetKey);
            }
        }

        #endregion



        #region Deletes

        public async Task DeleteSelectedAsync(MessageTypeEnum subsetKey, List<RelayPresentation> selectedRelays)
        {
            var subset = Subsets.FirstOrDefault(s => s.Key == subsetKey);
            // An unknown key or a subset with no groups ends here without calling the business
            // logic.
            if (subset == null || subset.Relays.IsNullOrEmpty())
            {
                return;
            }

            await DeleteRelaysAsync(subset, selectedRelays);
        }



        public async Task DeleteReadAsync(MessageTypeEnum subsetKey)
        {
            var subset = Subsets.FirstOrDefault(s => s.Key == subsetKey);
            if (subset == null || subset.Relays.IsNullOrEmpty())
            {
                return;
            }

            // The Where is lazy, but it runs over the copy that RelaysFlatList makes, so removing
            // relays from groups during deletion does not disturb the enumeration.
            var relaysListToDelete = subset.RelaysFlatList.Where(r => r.IsRead);
            await DeleteRelaysAsync(subset, relaysListToDelete);
        }



        private async Task DeleteRelaysAsync(RelaySubsetPresentation subset, IEnumerable<RelayPresentation> relaysListToDelete)
        {
            // Lazy query, evaluated again for each relay; it yields every subset except the one
            // the deletion started from.
            IEnumerable<RelaySubsetPresentation> unselectedSubsets = Subsets.Where(s => s != subset);

            foreach (var item in relaysListToDelete)
            {
                var messagesList = await MessagesList.Instance;
                var message = await messagesList.GetMessageAsync(item.UID);
                // The stored message is deleted through the business logic before its relay leaves
                // the lists.
                await TypedMessageLogic.ProcessActionAsync(MessageActionsEnum.DELETE, message);

                
                // The same UID may sit in several subsets, so the relay is removed from the source
                // subset and then from each of the others.
                DeleteRelayFromSubset(subset, item);

                foreach (var otherSubset in unselectedSubsets)
                {
                    DeleteRelayFromSubset(otherSubset,item );
                }
            }
        }



        private static void DeleteRelayFromSubset(RelaySubsetPresentation subset, RelayPresentation item)
        {					
			// Only group children are removed in this loop; empty groups are cleared afterwards so
			// that Relays is not changed while it is being enumerated.
			foreach (var g in subset.Relays)
			{
				var matchingRelay = g.ChildrenAsObservable.FirstOrDefault(r => r.UID == item.UID);
				if (matchingRelay != null)
				{
					g.ChildrenAsObservable.Remove(matchingRelay);
				}
			}

			// Clean up empty groups
			subset.Relays.SafeRemoveAll(g => g.ChildrenAsObservable.IsNullOrEmpty());
        }
        #endregion



        protected override Task DoCancelAsync(bool gotoMain, List<object> parameters)
        {
            // The cancel request carries gotoMain and is published on this presentation's Context.
            return NotificationService.PublishAsync(new NotificationCancelMessage(this, gotoMain), Context);
        }



        public async Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync()
        {
            var usual = await UsualExpressionsFactory.LoadAndGetInstanceAsync();
            var usualExpressions = usual.GetUsualExpressionsByContext(UsualExpressionContextEnum.Internal.GetStringVal());
            // Each expression is paired with itself as key and value, so duplicate expressions
            // would make ToDictionary throw.
            return usualExpressions.ToDictionary(k => k, v => v).ToList();
        }

        private async Task<List<Message>> GetMessagesAsync()
        {
            var messageList = await MessagesList.Instance;
			// Only PENDIENTES messages are requested; GetSubsetsAsync filters this same list for
			// the second subset.
			return await messageList.GetMessagesAsync(MessageTypeEnum.PENDIENTES);
        }


        #region Image Properties
        private async Task SetRelayImageInfoAsync(RelayPresentation presentation, Message message)
        {
            // Without typed logic, ImageIndex keeps its current value, 0 for a new relay, which
            // the mapping turns into ic_list_message_right.
            if (TypedMessageLogic != null)
            {
                presentation.ImageIndex = await TypedMessageLogic.GetClassificationAsync(message);
            }

            if (_messagesImageMapping.ContainsKey(presentation.ImageIndex))
            {
                presentation.RelayImageResourcePath = _messagesImageMapping[presentation.ImageIndex];
            }
        }
        #endregion

        protected override MessageBaseClass GetMessageLogic()
        {
            // The factory result for PENDIENTES is cast with as, so any other type yields null and
            // turns off every path that checks TypedMessageLogic.
            return MessageFactory.Instance.GetMessage(MessageTypeEnum.PENDIENTES) as InternalMessage;
        }
    }
}
