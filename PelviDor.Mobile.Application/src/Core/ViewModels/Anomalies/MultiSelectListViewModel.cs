using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Commands;
using JalvaNex.Libraries.Core.Plugin;
using JalvaNex.Libraries.Core.Resources.Localization;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Message.Model;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.Core.ViewModels.Anomalies
{
    /// <summary>
    /// Lets the user pick several options from a searchable list and returns the picks to the
    /// navigating caller. Prepare turns the incoming tuples into option models and keeps an
    /// unfiltered copy. It then resolves the preselected values to those models. Changing
    /// SearchText rebuilds the visible list from that copy and rebinds the selections. Changes to
    /// the selections refresh the count subtitle and the Confirm option. Confirm closes with the
    /// selected tuples, while Back closes with an empty list.
    /// </summary>
    public class MultiSelectListViewModel : PelviDorViewModel, IExecutionViewModel, IMvxViewModel<MultiSelectListParameters, List<Tuple<int, string, string, bool>>>
    {

        /// <summary>
        /// Full unfiltered option list built in Prepare. Every search filters from it, so
        /// successive searches never narrow each other. It shares its option instances with
        /// Options.
        /// </summary>
        private List<MultiSelectListOption> _originaOptions;
        private ObservableCollection<MultiSelectListOption> _options;
        public override string PageTitle
        {
            get => _pageTitle;
            protected set
            {
                if (_pageTitle != value)
                {
                    _pageTitle = value;
                    RaisePropertyChanged(() => PageTitle);
                }
            }
        }
        public string SubTitle
        {
            get => _subTitle ;
            protected set
            {
                if (_subTitle != value)
                {
                    _subTitle = value;
                    RaisePropertyChanged(() => SubTitle);
                }
            }
        }
        public string SearchText 
        {
            get => _searchText; protected set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    RaisePropertyChanged(()=>SearchText);
                }
            }
        }

        public string SearchHint
        {
            get => _searchHint; protected set
            {
                if (_searchHint != value)
                {
                    _searchHint = value;
                    RaisePropertyChanged(()=>SearchHint);
                }
            }
        }

        public ObservableCollection<MultiSelectListOption> Options
        {
            get => _options; protected set
            {
                if (_options != value)
                {
                    _options = value;
                    RaisePropertyChanged(()=>Options);
                }
            }
        }

        /// <summary>
        /// Mutated in place with Clear and Add, never replaced, so the collection instance bound to
        /// the view stays the same.
        /// </summary>
        [PropagateCollectionChange]
        public ObservableCollection<MultiSelectListOption> SelectedOptions
        {
            get => _selectedOptions;
            protected set
            {
                if (_selectedOptions != value)
                {
                    _selectedOptions = value;
                    RaisePropertyChanged(() => SelectedOptions);
                }
            }
        }

        public override ContextualMenuInitializationModeEnum ContextualMenuInitializationMode => ContextualMenuInitializationModeEnum.Clear;

        protected MultiSelectListParameters NavigationParameters { get; private set; }

        public string Context
        {
            get => _context; protected set
            {
                if (_context != value)
                {
                    _context = value;
                    RaisePropertyChanged(()=>Context);
                }
            }
        }

        public ICommand ClickCommand { get; }

        private string _subTitleExpression = "";
        private string _pageTitle = "";
        private string _subTitle = "";
        private string _searchText = "";
        private string _searchHint = "";
        /// <summary>
        /// Created up front so Prepare can clear it before the first selections are added.
        /// </summary>
        private ObservableCollection<MultiSelectListOption> _selectedOptions = new ObservableCollection<MultiSelectListOption>();
        private string _context = "";

        public MultiSelectListViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            ClickCommand = new MvvmCross.Commands.MvxCommand(OnClick);
        }

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // Adds Confirm to the base menu options; ProcessOptionAsync handles it.
            IList<IOption> commands = base.CreateProvidedContextCommands();
            commands.Add(OPTION_CONFIRM);
            return commands;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIRM", o =>
            {
                // Confirm is active only while the menu is hidden and at least one option is
                // selected. A null collection makes the comparison false.
                o.IsActive = !IsMenuOptionsVisible && SelectedOptions?.Count() > 0;
            });
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            if (selectedOptionId == "MENUITEMID_CONFIRM")
            {
                // Tuples follow the selection order. Item4 is always true, and the list is passed
                // to the caller as the close result. Returning true marks the option as handled.
                List<Tuple<int, string, string, bool>> localOptions = new List<Tuple<int, string, string, bool>>();
                foreach (MultiSelectListOption op in SelectedOptions)
                {
                    localOptions.Add(new Tuple<int, string, string, bool>(op.Order, op.Name, op.Value, true));
                }
                await NavigationService.Close(this, localOptions);
                return true;
            }
            return await base.ProcessOptionAsync(selectedOptionId);
        }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // A view that is finishing cancels a still-pending completion source, so anything
            // awaiting it gets a cancelled task.
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted)
                CloseCompletionSource?.TrySetCanceled();

            base.ViewDestroy(viewFinishing);
        }

        public override Task Initialize()
        {
            // Nothing loads here; all state comes from Prepare.
            return Task.FromResult(true);
        }

        public void Prepare(MultiSelectListParameters navParameter)
        {
            NavigationParameters = navParameter;
            PageTitle = navParameter.Title;
            SearchHint = navParameter.SearchBarHint;
            _subTitleExpression = navParameter.SubTitle;

            // This first subtitle uses the count before the selections are loaded. It is formatted
            // again after they are added below.
            if (_subTitleExpression != null)
            {
                SubTitle = string.Format(_subTitleExpression, SelectedOptions.SafeCount());
            }
            Context = navParameter.Context;
            
            List<MultiSelectListOption> options = new List<MultiSelectListOption>();
            // Item1 becomes Order, Item2 Name and Item3 Value; the incoming Item4 flag is not
            // read.
            foreach (Tuple<int, string, string, bool> option in navParameter.Options)
            {
                options.Add(new MultiSelectListOption(){Name = option.Item2, Order =  option.Item1, Value = option.Item3});                
            }

            // A separate list, so replacing Options during filtering leaves the full set intact.
            _originaOptions = new List<MultiSelectListOption>(options);
            Options = new ObservableCollection<MultiSelectListOption>(options);
            
            // Clearing first means a repeated Prepare does not pile up selections from the earlier
            // call.
            SelectedOptions.Clear();

            foreach (Tuple<int, string, string, bool> op in navParameter.SelectedOptions)
            {
                // Preselections are matched by Value (Item3). First throws if no option has that
                // value, and with duplicate values it takes the first.
                SelectedOptions.Add(Options.First(o => o.Value == op.Item3));
            }

            if (_subTitleExpression != null)
            {
                // The subtitle expression gets the count as {0}; "{0} selected" with three picks
                // gives "3 selected".
                SubTitle = string.Format(_subTitleExpression, SelectedOptions.SafeCount());
            }
            
            CreateAvailableContextualOptions(
                ContextualMenuTypeEnum.Navigation |
                ContextualMenuTypeEnum.ContextOptions);
        }

        private void OnClick()
        {

        }

        [DependsOn(nameof(SearchText))]
        private void SearchTextChanged()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                Options = new ObservableCollection<MultiSelectListOption>(_originaOptions);
            }
            else
            {
                // Matching is a case-insensitive substring test on Name. "ab" matches "Cable". A
                // null or empty search restores the full list.
                IEnumerable<MultiSelectListOption> filteredOptions =
                    _originaOptions.Where(o => o.Name.ToLower().Contains(SearchText.ToLower()));
                
                Options = new ObservableCollection<MultiSelectListOption>(filteredOptions);
            }
            // Selections are rebuilt from the filtered instances. Any selected option hidden by
            // the filter is kept, so it is still selected after the search is cleared.
            var selectedOptionsCopy = SelectedOptions.ToList();
            SelectedOptions.Clear();

            foreach (MultiSelectListOption op in selectedOptionsCopy)
            {
                // Selections are matched by Value, so a visible selection points at the instance
                // in the current Options.
                if (Options.Any(s=>s.Value == op.Value))
                {
                    SelectedOptions.Add(Options.First(o => o.Value == op.Value));                    
                }
                else
                {
                    SelectedOptions.Add(op);
                }
            }
            if (_subTitleExpression != null)
            {
                SubTitle = string.Format(_subTitleExpression, SelectedOptions.SafeCount());
            }

        }

        [DependsOn(nameof(SelectedOptions))]
        private void OnSelectedItemsChanged()
        {
            // Keeps the count in the subtitle in step with every change to the selections.
            if (_subTitleExpression != null)
            {
                SubTitle = string.Format(_subTitleExpression, SelectedOptions.SafeCount());
            }

            // Refreshes Confirm's active state; the returned task is not awaited.
            UpdateAvailableContextCommandsAsync();
        }
        protected override void OnBack()
        {
            base.OnBack();
            // Back returns an empty list, so the caller gets no selections, unlike Confirm; the
            // close is not awaited.
            NavigationService.Close(this, new List<Tuple<int,string,string,bool>>());
        }
    }
}
