/*
 * A task page inside TasksViewModel that takes its data from the shared tasks presentation,
 * PresentationContainer.Tasks, finding its own subset there by this page's key. Marking read and
 * updating overdue tasks go through that shared presentation with the same key, followed by a
 * counter refresh. On the TaskType page the special counter counts overdue tasks instead of
 * today's.
 */
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Relays;
using JalvaNex.Libraries.Utilities.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.ViewModels.Relay
{
    public class TaskTypeViewModel : RelaySubsetViewModel<TasksViewModel>
    {
        /// <summary>
        /// The first selected relay, or null when nothing is selected.
        /// </summary>
        public RelayPresentation SelectedTask
        {
            get
            {
                if (SelectedRelays.IsNullOrEmpty())
                {
                    return null;
                }

                return SelectedRelays.FirstOrDefault();
            }
        }

        public TasksPresentation ParentPresentation => PresentationContainer.Tasks;

        public override string SpecialRelaysCounterFormatted
        {
            get
            {
                if (Presentation.Key == MessageTypeEnum.TaskType)
                {
                    // For example three overdue tasks give the late-tasks label followed by " 3".
                    return $"{TextSource.GetText("Label_Item_Relays_LateTasks")} {Presentation?.RelaysFlatList?.Count(r => r.IsOverdue) ?? 0}";
                }

                return base.SpecialRelaysCounterFormatted;
            }
        }

        public TaskTypeViewModel(TasksViewModel parent, RelaySubsetPresentation subset) : base(parent, subset)
        {
        }

        public override void UpdateSubsetList()
        {
            if (Presentation != null)
            {
                // Looks up the parent subset with this page's key; if none matches, the list is
                // left as it is.
                RelaySubsetPresentation sp = ParentPresentation.Subsets.FirstOrDefault(s => s.Key == Presentation.Key);

                if (sp != null)
                {
                    // The relay list is replaced on the main thread because the view is bound to
                    // it.
                    InvokeOnMainThread(() => Presentation.Relays = sp.Relays);
                }
            }
        }

        public override async Task UpdateOverdueRelaysAsync(IEnumerable<Message> overdueRelays)
        {
            // Messages are updated one at a time in order, and counters are refreshed once after
            // the last.
            foreach (Message message in overdueRelays)
            {
                await ParentPresentation.UpdateOverdueTaskAsync(Presentation.Key, message);
            }

            UpdateCounters();
        }

        protected override async Task OnRelaySelectedAsync(Presentation.Logic.Views.Relays.RelayPresentation relay)
        {
            await ParentPresentation.MarkAsReadAsync(relay, Presentation.Key);
            UpdateCounters();

            // After marking the relay read, the advanced options menu is refreshed for the new
            // state.
            await UpdateAvailableContextualOptionsAsync(JalvaNex.Libraries.Core.Services.ApplicationContext.Model.ContextualMenuTypeEnum.OptionsAdvance);
        }

        protected override async Task DoMarkAllAsReadAsync()
        {
            if (Presentation != null)
            {
                await ParentPresentation.MarkAllAsReadAsync(Presentation.Key);
                UpdateCounters();
            }
        }
    }
}
