/*
 * Child page of the operations history that lists operation groups for one subset presentation.
 * Loaded groups are cached in AllOperations, and a filtered view of them is shown in Operations.
 * LoadOperations fetches only when the cache is empty or a type selection is requested. It carries
 * over each group's expanded state, refills the cache on the main thread and then refreshes
 * Operations through ApplyFilter, which is also linked to Filter. Selecting an operation opens its
 * detail page only when the presentation reports details for it.
 */
using JalvaNex.Libraries.Utilities.Extensions;

using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Operations;

using MvvmCross.Commands;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.ViewModels.OperationsHistory
{
    public class OperationTypeViewModel : PelviDorChildViewModel<OperationsHistoryViewModel>
    {
        public readonly string _pageTitle;
        private readonly SubsetPresentation _operationType;

        protected OperationsHistoryPresentation Presentation => PresentationContainer.OperationsHistory;
        public override string PageTitle => _pageTitle;
        public SubsetPresentation OperationType => _operationType;
        private readonly ObservableCollection<OperationTypeGroupItem> _allOperations = new ObservableCollection<OperationTypeGroupItem>();
        protected ObservableCollection<OperationTypeGroupItem> AllOperations => _allOperations;

        public ObservableCollection<OperationTypeGroupItem> _operations = new ObservableCollection<OperationTypeGroupItem>();
        public ObservableCollection<OperationTypeGroupItem> Operations => _operations;

        private string _filter;
        public string Filter
        {
            get => _filter;
            set
            {
                if (_filter != value)
                {
                    _filter = value;
                    RaisePropertyChanged(() => Filter);
                }
            }
        }

        private readonly ICommand _operationSelectedCommand;
        public ICommand OperationSelectedCommand => _operationSelectedCommand;

        public OperationTypeViewModel(OperationsHistoryViewModel parent, SubsetPresentation operationType) : base(parent)
        {
            _operationType = operationType;
            _pageTitle = operationType.Title;

            _operationSelectedCommand = new MvxCommand<OperationPresentation>(OnOperationSelected);
        }

        public void LoadOperations(bool useSelectedOperationTypes = false, List<OperationTypeEnum> operationsTypesList = null, bool justOneAmount = false)
        {
            // A repeat call with the defaults while groups are cached does nothing. Passing
            // useSelectedOperationTypes as true always refetches, using operationsTypesList and
            // justOneAmount.
            if (AllOperations.IsNullOrEmpty() || useSelectedOperationTypes)
            {
                // DoWorkAsync is not awaited, so this method returns before the fetch finishes.
                DoWorkAsync(async () =>
                {
                    var operations = await Presentation.GetOperationsAsync(OperationType, operationsTypesList, justOneAmount);
                    // This runs before AllOperations is cleared, so it can still read the expanded
                    // state of the groups currently held.
                    MergeCurrentExpandedState(operations);
                    InvokeOnMainThread(() =>
                    {
                        AllOperations.Clear();
                        AllOperations.SafeAddRange(operations);

                        // Clearing a non-empty Filter goes through its DependsOn link to
                        // ApplyFilter. Either branch therefore refreshes Operations, and any
                        // filter is dropped after a reload.
                        if (Filter.IsNullOrEmpty())
                        {
                            ApplyFilter();
                        }
                        else
                        {
                            Filter = string.Empty;
                        }
                    }, forceAsyncExecution: true);
                }, TextSource.GetText("Message_Busy_Loading"), showNetworkIndicator: false);
            }
        }

        private void MergeCurrentExpandedState(ObservableCollection<OperationTypeGroupItem> operationsGroups)
        {
            if (operationsGroups.IsNullOrEmpty())
            {
                return;
            }

            foreach (var group in operationsGroups)
            {
                // Groups are matched by Id. A fetched group with no match keeps its own IsExpanded
                // value.
                var currentGroup = AllOperations?.FirstOrDefault(g => g.Id == group.Id);
                if (currentGroup != null)
                {
                    group.IsExpanded = currentGroup.IsExpanded;
                }
            }
        }

        private async void OnOperationSelected(OperationPresentation operation)
        {
            // Null or non-selectable operations are ignored. An operation without details also
            // leads nowhere.
            if (operation == null || !operation.IsSelectable)
            {
                return;
            }

            var hasDetails = await Presentation.HasDetailsAsync(operation);

            if (hasDetails)
            {
                await NavigateAsync<OperationDetailViewModel, OperationDetailParameters>(new OperationDetailParameters { OperationId = operation.OperationId });
            }
        }
        [JalvaNex.Libraries.Core.Attributes.DependsOn(nameof(Filter))]
        public void ApplyFilter()
        {
            DoWorkAsync(() =>
            {
                // With an empty filter, Operations receives the cached groups themselves, not
                // copies.
                var operations = AllOperations;

                // For example, with filter "12", a group whose children have details "1201" and
                // "3400" is kept and a group with only "5500" is dropped. StartsWith here is
                // case-sensitive and culture-aware. Each kept copy then gets its own ApplyFilter
                // with the same text.
                if (!Filter.IsNullOrEmpty())
                {
                    operations = 
                        new ObservableCollection<OperationTypeGroupItem>(
                            AllOperations.Where(
                                a => a.ChildrenAsObservable
                                    .SafeAny(b => b.Detail.StartsWith(Filter)))
                            .Select(a => new OperationTypeGroupItem(a.Id, a.Title, a.ChildrenAsObservable, a.Order, a.Icon) { IsExpanded = a.IsExpanded })
                            .ToArray());
                    // The kept groups are copies, so filtering their children leaves the groups of
                    // AllOperations whole for the next filter or an empty one.
                    operations.SafeForEach(a => a.ApplyFilter(Filter));
                }

                // The delegate does its work synchronously and returns a completed task. Only the
                // collection swap runs on the main thread.
                InvokeOnMainThread(() =>
                {
                    Operations.Clear();
                    Operations.SafeAddRange(operations);
                }, forceAsyncExecution: true);

                return Task.FromResult(true);

            }, TextSource.GetText("Message_Busy_Loading"), showNetworkIndicator: false);
        }

        /// <summary>
        /// Clearing the cache makes the next LoadOperations fetch again even without useSelectedOperationTypes.
        /// </summary>
        public void ResetOperationsList()
        {
            // Operations keeps showing its items until the next load replaces them.
            AllOperations.Clear();
        }
    }
}
