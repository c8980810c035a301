/*
 * Drives one message subset (received or sent) inside the messages screen, keyed by its
 * MessageTypeEnum value. UpdateSubsetList copies the relay groups from the matching subset of the
 * InternalMessages presentation, and for the sent subset first strips read relays out of that
 * shared subset. Selecting, creating or bulk-reading relays goes through ParentPresentation and
 * then refreshes counters, and the parent MessagesViewModel refreshes its commands and counters
 * too. The context menu is built once in CreateProvidedContextCommands, and
 * UpdateAvailableContextCommands later toggles each option by its string ID.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Relays;

using PelviDor.Mobile.Business.Entities.Messaging;

using PelviDor.Mobile.Application.Core.Models.Relay;

using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;

namespace PelviDor.Mobile.Application.ViewModels.Relay
{
    public class MessageTypeViewModel : RelaySubsetViewModel<MessagesViewModel>
    {
        public InternalMessagesPresentation ParentPresentation => PresentationContainer.InternalMessages;

        /// <summary>
        /// Only the received subset shows an unread count: the label plus the number of relays with
        /// IsRead false, e.g. five relays with two read gives the label followed by 3; a null flat
        /// list counts as 0.
        /// </summary>
        public override string SpecialRelaysCounterFormatted =>
            Presentation.Key == MessageTypeEnum.MessageReceived ? $"{TextSource.GetText("Label_Item_Relays_NewMessages")} {Presentation?.RelaysFlatList?.Count(r => !r.IsRead) ?? 0}"
                                                               : base.SpecialRelaysCounterFormatted;

        public MessageTypeViewModel(MessagesViewModel parent, RelaySubsetPresentation subset) : base(parent, subset)
        {
        }

        public override void UpdateSubsetList()
        {
            // Subsets are matched on Key; when no subset has that key the list and selection stay
            // unchanged.
            var sp = ParentPresentation.Subsets.FirstOrDefault(s => s.Key == Presentation.Key);

            if (sp != null)
            {
                // Read relays are removed from the parent presentation's own subset, so the
                // pruning persists for later refreshes, not just this view.
                if (Presentation.Key == MessageTypeEnum.MessageSent)
                    CleanReadRelays(sp);

                // Both assignments touch bound properties, so they run on the main thread; the
                // selection is reset because it would refer to relays from the replaced list.
                InvokeOnMainThread(() =>
                {
                    Presentation.Relays = sp.Relays;
                    SelectedRelays = new ObservableCollection<RelayPresentation>();
                });
            }
        }

        void CleanReadRelays(RelaySubsetPresentation subset)
        {
            // This Where is deferred, so each Contains call below re-filters the current flat
            // list.
            var readRelays = subset.RelaysFlatList.Where(r => r.IsRead);

            foreach (var group in subset.Relays)
                group.ChildrenAsObservable.SafeRemoveAll(r => readRelays.Contains(r));

            // Groups left with no children by the previous loop are dropped, so only groups with
            // messages remain.
            subset.Relays.SafeRemoveAll(g => g.ChildrenAsObservable.IsNullOrEmpty());

            UpdateCounters();
        }

        protected override async Task OnRelaySelectedAsync(RelayPresentation relay)
        {
            // The mark-as-read call is made only for unread relays, while the parent's commands
            // and counters are refreshed for every selection.
            if (!relay.IsRead)
                await DoWorkAsync(async () => await ParentPresentation.MarkAsReadAsync(relay, Presentation.Key));

            await Parent.UpdateAvailableContextCommandsAsync();
            Parent.UpdateAllCounters();

            await UpdateAvailableContextualOptionsAsync(JalvaNex.Libraries.Core.Services.ApplicationContext.Model.ContextualMenuTypeEnum.Messages);
        }

        protected override Task OnRelayCreatedAsync()
            => DoWorkAsync(async () =>
            {
                // The recipient choice reduces to the IsMyFranchise flag of the selected
                // recipient.
                var np = new NewMessagePresentation { Body = NewRelayBody, SendToMyFranchise = SelectedNewRelayRecipient.IsMyFranchise };
                await Parent.AddNewMessageAsync(np);

                // The list is reloaded from the parent presentation after the add, then the form
                // is reset to an empty body and the first recipient.
                UpdateSubsetList();
                UpdateCounters();

                NewRelayBody = "";
                SelectedNewRelayRecipient = NewRelayRecipients.FirstOrDefault();
            }, TextSource.GetText("Message_Busy_Processing"), false);

        protected override async Task DoMarkAllAsReadAsync()
        {
            // Without a presentation there is no key to mark against, so nothing happens.
            if (Presentation != null)
            {
                await ParentPresentation.MarkAllAsReadAsync(Presentation.Key);
                UpdateCounters();
            }
        }

        public override Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync() => ParentPresentation.GetUsualExpressionsAsync();

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var options = base.CreateProvidedContextCommands();

            var barcode = new OptionExtended(Constants.OPTIONBASE_BARCODE, TextSource.GetText(Constants.OPTIONBASE_BARCODE.ResourceKey), ProcessOptionCommand);
            // The parent decides where the barcode option goes in the list; the remaining options
            // are always appended after it in this order.
            Parent.AddBarcodeMenuOption(options, barcode);

            options.Add(new OptionExtended(Constants.OPTIONBASE_READALLMESSAGES, TextSource.GetText(Constants.OPTIONBASE_READALLMESSAGES.ResourceKey), ProcessOptionCommand));
            options.Add(OPTION_USUALEXPRESSIONS);
            options.Add(new OptionExtended(Constants.OPTIONBASE_DELETESELECTEDMESSAGES, TextSource.GetText(Constants.OPTIONBASE_DELETESELECTEDMESSAGES.ResourceKey), ProcessOptionCommand));
            options.Add(new OptionExtended(Constants.OPTIONBASE_DELETEREADMESSAGES, TextSource.GetText(Constants.OPTIONBASE_DELETEREADMESSAGES.ResourceKey), ProcessOptionCommand));

            return options;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // Options are located by string ID; barcode is active only when this subset allows
            // creating new messages.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODE", o =>
            {
                o.IsActive = Presentation.CanCreateNew;
            });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_DELETESELECTED", o =>
            {
                o.IsActive = SelectedRelays.SafeCount() > 0;
            });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_DELETEREADMESSAGES", o =>
            {
                o.IsActive = Presentation.RelaysFlatList.Any(r => r.IsRead);
            });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_USUALEXPRESSIONS", o =>
            {
                // Usual expressions are offered everywhere except the sent subset.
                o.IsActive = Presentation.Key != MessageTypeEnum.MessageSent;
            });
        }
    }
}
