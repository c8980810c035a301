/*
 * Drives a paged screen of operation history, with one page per subset from the presentation
 * container and a contextual menu whose options depend on the current page. Initialize subscribes
 * to upload-completed notifications, builds the page view models and loads the first page.
 * PageSelectedCommand then moves CurrentPageIndex and reloads the chosen page. The operation-type
 * filter for the special operations page is stored in the configuration service as one
 * semicolon-separated string; LoadSelectedOperationTypesAsync reads it and the confirm command
 * writes it. ShowOnlyAmountsModeEnabled is shared state passed along when a page is selected or
 * reloaded after an upload, so it survives page changes until the see-all option clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification.Core;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.OperationsHistory;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Operations;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class OperationsHistoryViewModel : PelviDorViewModel
    {
        /// <summary>
        /// Token of the upload-completed subscription, kept so Initialize can drop the previous
        /// subscription before subscribing again.
        /// </summary>
        private SubscriptionToken _uploadCompletedToken;
        private IConfigurationServiceLoader _configurationServiceLoader;
        private bool _showOnlyAmountsModeEnabled;
        private readonly ICommand _pageSelectedCommand;
        private readonly ICommand _confirmSelectOperationsTypesCommand;
        private readonly ICommand _cancelSelectOperationsTypesCommand;

/// <summary>
/// Pages shown by the screen, one per subset; a position in this list is what CurrentPageIndex
/// refers to.
/// </summary>
private readonly ObservableCollection<OperationTypeViewModel> _operationTypes = new ObservableCollection<OperationTypeViewModel>();
/// <summary>
/// Every operation type offered for selection, sorted by description.
/// </summary>
private ObservableCollection<OperationType> _operationsTypes = new ObservableCollection<OperationType>();
/// <summary>
/// Types picked by the user; LoadSelectedOperationTypesAsync adds items taken from OperationsTypes,
/// so these are the same instances and not copies.
/// </summary>
private ObservableCollection<OperationType> _selectedOperationsTypes = new ObservableCollection<OperationType>();

public OperationsHistoryViewModel(IServicesFacade servicesFacade)
            : base(servicesFacade)
        {
            _pageSelectedCommand = new MvxCommand<int>(OnPageSelected);
            _confirmSelectOperationsTypesCommand = new MvxCommand(OnConfirmSelectOperationsTypes);
            _cancelSelectOperationsTypesCommand = new MvxCommand(OnCancelSelectOperationsTypes);

            ShowOnlyAmountsModeEnabled = false;
        }

/// <summary>
/// Resolved from the MvvmCross container on first access and cached in the field afterwards.
/// </summary>
protected IConfigurationServiceLoader ConfigurationServiceLoader => _configurationServiceLoader ?? (_configurationServiceLoader = Mvx.IoCProvider.Resolve<IConfigurationServiceLoader>());

public ObservableCollection<OperationTypeViewModel> OperationTypes => _operationTypes;

/// <summary>
/// Zero until a page is selected, which is why Initialize loads the first page.
/// </summary>
protected int CurrentPageIndex { get; private set; }

/// <summary>
/// Null when there are no pages or the index lies past the end; for example, with three pages an
/// index of 3 gives null, so callers check before use.
/// </summary>
protected OperationTypeViewModel CurrentPage
        {
            get
            {
                if ((!OperationTypes.IsNullOrEmpty()) && (OperationTypes.Count > CurrentPageIndex))
                {
                    return OperationTypes[CurrentPageIndex];
                }

                return null;
            }
        }

/// <summary>
/// Toggled by the show-only-amounts and see-all options; while true, page loads pass justOneAmount
/// as true.
/// </summary>
public bool ShowOnlyAmountsModeEnabled
        {
            get
            {
                return _showOnlyAmountsModeEnabled;
            }

            set
            {
                if (_showOnlyAmountsModeEnabled != value)
                {
                    _showOnlyAmountsModeEnabled = value;
                    RaisePropertyChanged(() => ShowOnlyAmountsModeEnabled);
                }
            }
        }

public ObservableCollection<OperationType> OperationsTypes
        {
            get
            {
                return _operationsTypes;
            }

            set
            {
                if (_operationsTypes != value)
                {
                    _operationsTypes = value;
                    RaisePropertyChanged(() => OperationsTypes);
                }
            }
        }

public ObservableCollection<OperationType> SelectedOperationsTypes
        {
            get
            {
                return _selectedOperationsTypes;
            }

            set
            {
                if (_selectedOperationsTypes != value)
                {
                    _selectedOperationsTypes = value;
                    RaisePropertyChanged(() => SelectedOperationsTypes);
                }
            }
        }

public bool SingleSelection => false;

public ICommand PageSelectedCommand => _pageSelectedCommand;

public ICommand ConfirmSelectOperationsTypesCommand => _confirmSelectOperationsTypesCommand;

public ICommand CancelSelectOperationsTypesCommand => _cancelSelectOperationsTypesCommand;

/// <summary>
/// Adds the barcode toggle and three page-specific options after the base ones; all three route to
/// ProcessOptionCommand, and UpdateAvailableContextCommands decides which of them are active.
/// </summary>
protected override IList<IOption> CreateProvidedContextCommands()
        {
            var newList = base.CreateProvidedContextCommands();

            AddBarcodeMenuOption(newList);

            newList.Add(new OptionExtended(
                Constants.OPTIONBASE_SELECTOPERATIONS,
                TextSource.GetText(Constants.OPTIONBASE_SELECTOPERATIONS.ResourceKey),
                ProcessOptionCommand));

            newList.Add(new OptionExtended(
                Constants.OPTIONBASE_SHOW_ONLY_AMOUNTS,
                TextSource.GetText(Constants.OPTIONBASE_SHOW_ONLY_AMOUNTS.ResourceKey),
                ProcessOptionCommand));

            newList.Add(new OptionExtended(
                Constants.OPTIONBASE_SEEALL,
                TextSource.GetText(Constants.OPTIONBASE_SEEALL.ResourceKey),
                ProcessOptionCommand));

            return newList;
        }

public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // Every option is inactive while IsMenuOptionsVisible is true or no page exists.
            // Select-operations appears only on the special operations page. Show-only-amounts and
            // see-all appear only on the charges and penalty collection pages and exclude each
            // other through ShowOnlyAmountsModeEnabled, so exactly one of them is offered there
            // while the menu is hidden.
            try
            {
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_SELECTOPERATIONS", o => o.IsActive = (!IsMenuOptionsVisible) && (CurrentPage != null) && (CurrentPage.OperationType.Key == OperationTypesViewEnum.SpecialOperationsWithDayMenu));
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_SHOWONLYAMOUNTS", o => o.IsActive = (!IsMenuOptionsVisible) && (CurrentPage != null) && (!ShowOnlyAmountsModeEnabled) && ((CurrentPage.OperationType.Key == OperationTypesViewEnum.ChargesCollection) || (CurrentPage.OperationType.Key == OperationTypesViewEnum.PenaltyCollection)));
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_SEEALL", o => o.IsActive = (!IsMenuOptionsVisible) && (CurrentPage != null) && ShowOnlyAmountsModeEnabled && ((CurrentPage.OperationType.Key == OperationTypesViewEnum.ChargesCollection) || (CurrentPage.OperationType.Key == OperationTypesViewEnum.PenaltyCollection)));
            }
            catch (Exception)
            {
            }
        }

/// <summary>
/// Handles the page-specific option ids, then passes the same id on to the base implementation in
/// every case.
/// </summary>
public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            if (selectedOptionId == "MENUITEMID_BARCODE")
            {
                BarcodeToggleCommand.Execute(null);
            }
            else if (selectedOptionId == "MENUITEMID_SELECTOPERATIONS")
            {
                // Rebuilds the list from the factory each time this option is chosen, sorted by
                // description, before matching the stored selection against it.
                OperationsTypes = new ObservableCollection<OperationType>();
                var operationTypes = (await AllOperationTypesFactory.LoadAndGetInstanceAsync()).OperationTypes.OrderBy(a => a.Value.Description).ToList();
                operationTypes.SafeForEach(s => OperationsTypes.Add(new OperationType() { Type = s.Key, Description = s.Value.Description }));
                await LoadSelectedOperationTypesAsync();

                // Published only after both lists are filled, so a handler sees the complete
                // OperationsTypes and SelectedOperationsTypes on this view model.
                await NotificationManager.PublishAsync(new NotificationShowOperationsHistorySelectOperationsMessage(this));
            }
            else if (selectedOptionId == "MENUITEMID_SEEALL")
            {
                // Leaves amounts mode and reloads the current page with default arguments, then
                // refreshes the menu so see-all gives way to show-only-amounts.
                ShowOnlyAmountsModeEnabled = false;
                CurrentPage.LoadOperations();
                await UpdateContextOptionsAsync();
            }
            else if (selectedOptionId == "MENUITEMID_SHOWONLYAMOUNTS")
            {
                // The flag is set before the reload, so the menu refresh inside
                // ShowOnlyAmountsModeAsync swaps the two options.
                ShowOnlyAmountsModeEnabled = true;
                await ShowOnlyAmountsModeAsync();
            }

            return await base.ProcessOptionAsync(selectedOptionId);
        }

/// <summary>
/// Reads the stored semicolon-separated selection and adds each available type whose string value
/// appears in it. For example, stored "A;B;" splits into "A", "B" and an empty entry, and only
/// types whose string values are A or B are added. Stored values with no matching available type
/// are dropped.
/// </summary>
private async Task LoadSelectedOperationTypesAsync()
        {
            List<string> selectedoperationTypes = new List<string>();
            string selectedOperationTypesString = await (await ConfigurationServiceLoader.GetConfigurationServiceAsync()).GetSelectedOperationTypesAsync();
            if (selectedOperationTypesString != null && !string.IsNullOrEmpty(selectedOperationTypesString))
            {
                selectedoperationTypes = selectedOperationTypesString.Split(';').ToList();
            }

            SelectedOperationsTypes = new ObservableCollection<OperationType>();
            // Fills the available types when they have not been loaded yet, as happens on
            // Initialize or on a page change.
            if (OperationsTypes.Count == 0)
            {
                var operationTypes = (await AllOperationTypesFactory.LoadAndGetInstanceAsync()).OperationTypes.OrderBy(a => a.Value.Description).ToList();
                operationTypes.SafeForEach(s => OperationsTypes.Add(new OperationType() { Type = s.Key, Description = s.Value.Description }));
            }
            foreach (OperationType op in OperationsTypes)
            {
                // A type whose string value cannot be read is skipped rather than stopping the
                // whole match.
                try
                {
                    string operationTypeString = op.Type.GetStringValue();
                    if (selectedoperationTypes.SafeContains(operationTypeString))
                    {
                        SelectedOperationsTypes.Add(op);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

public override async Task Initialize()
        {
            await base.Initialize();

            // Unsubscribing first keeps a repeated Initialize from registering the upload handler
            // twice.
            NotificationManager.Unsubscribe(_uploadCompletedToken);
            _uploadCompletedToken = NotificationManager.Subscribe<NotificationUploadCompletedMessage>(OnUploadCompletedAsync);

            await PresentationContainer.OperationsHistory.InitializeAsync();

            // Page view models are built here and only added to the bound collection on the main
            // thread.
            var operationTypes = new List<OperationTypeViewModel>();

            PresentationContainer.OperationsHistory.Subsets.SafeForEach(s => operationTypes.Add(new OperationTypeViewModel(this, s)));
            await LoadSelectedOperationTypesAsync();
            InvokeOnMainThread(() =>
            {
                OperationTypes.SafeAddRange(operationTypes);
                // The first load ignores the stored type filter, even when the first page is the
                // special operations page.
                OperationTypes[CurrentPageIndex].LoadOperations(useSelectedOperationTypes: false);
            });
        }

/// <summary>
/// Negative indexes are ignored, and an index past the last page is stored but loads nothing
/// because CurrentPage is then null. On the special operations page the stored selection is reread
/// first and applied only when it holds at least one type; amounts mode is passed through on every
/// page.
/// </summary>
private async void OnPageSelected(int pageIndex)
{
	if (pageIndex < 0) return;

	CurrentPageIndex = pageIndex;

	if (CurrentPage != null)
	{
		if (CurrentPage.OperationType.Key == OperationTypesViewEnum.SpecialOperationsWithDayMenu)
		{
			await LoadSelectedOperationTypesAsync();
		}
		CurrentPage.LoadOperations(useSelectedOperationTypes: CurrentPage.OperationType.Key == OperationTypesViewEnum.SpecialOperationsWithDayMenu && SelectedOperationsTypes.Count() > 0, operationsTypesList: SelectedOperationsTypes.Select(a => a.Type).ToList(), justOneAmount: ShowOnlyAmountsModeEnabled);
	}


	// Analytics reports the new page name, which GetViewNameForAnalyticsAsync takes from
	// CurrentPage.
	LogPageChangeAsync();
	await UpdateContextOptionsAsync();
}

protected override void OnHome()
        {
            OnGoToMain();
        }

/// <summary>
/// Back logs the toolbar action to analytics first, then goes to the main screen as Home does.
/// </summary>
protected override async void OnBack()
        {
            await AnalyticsManager.ToolbarItemAsync(this, "Back", await GetViewNameForAnalyticsAsync(), await GetHintForAnalyticsAsync());
            OnGoToMain();
        }

/// <summary>
/// Turns the scanned barcode into a service number and sets it as the current page filter, running
/// inside DoWorkAsync with the loading busy text; when there is no page, the value is discarded.
/// </summary>
protected override Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
{
	return DoWorkAsync(() =>
			{
				string serviceNumber = GetServiceNumberFromBarcode(barcodeText);
				if (CurrentPage != null)
				{
					CurrentPage.Filter = serviceNumber;
				}

				return Task.FromResult(true);
			},
			TextSource.GetText("Message_Busy_Loading"),
			false);
}

/// <summary>
/// A failed upload changes nothing. Otherwise every other page is reset, and the current page
/// reloads in the mode it is showing: the stored type filter on the special operations page when
/// types are selected, one amount in amounts mode, or otherwise the full list.
/// </summary>
private async Task OnUploadCompletedAsync(NotificationUploadCompletedMessage msg)
{
    if (msg.HasError)
    {
        return;
    }

    if (OperationTypes != null)
    {
        OperationTypes.Where(o => o.OperationType.Key != CurrentPage.OperationType.Key).ToList().SafeForEach(o =>
        {
            o.ResetOperationsList();
        });
    }

    if (CurrentPage != null)
    {
        if (CurrentPage.OperationType.Key == OperationTypesViewEnum.SpecialOperationsWithDayMenu && SelectedOperationsTypes.Count() > 0)
        {
            // Looks up the special operations page by key, which in this branch is CurrentPage
            // itself.
            OperationTypes.SafeFirstOrDefault(a => a.OperationType.Key == OperationTypesViewEnum.SpecialOperationsWithDayMenu).LoadOperations(true, SelectedOperationsTypes.Select(b => b.Type).ToList(), false);
        }
        else
        {
            if (ShowOnlyAmountsModeEnabled)
            {
                if (CurrentPage != null)
                {
                    CurrentPage.LoadOperations(true, null, true);
                    await UpdateContextOptionsAsync();
                }
            }
            else
            {
                CurrentPage.LoadOperations();
            }
        }
    }
}

private async Task LogPageChangeAsync()
{
    if (CurrentPage != null)
    {
        await AnalyticsManager.ViewSwitchedAsync(this,
                await GetViewNameForAnalyticsAsync(),
                await GetHintForAnalyticsAsync()
            );
    }
}

protected override Task<string> GetViewNameForAnalyticsAsync()
{
	// Returns the name of the page key, or null when no page is selected.
	return Task.FromResult(CurrentPage?.OperationType?.Key.ToString());
}

/// <summary>
/// Applies the chosen types to the special operations page, then stores each type string followed
/// by a semicolon. For types A and B that gives "A;B;", and an empty selection stores an empty
/// string.
/// </summary>
private async void OnConfirmSelectOperationsTypes()
{
    OperationTypes.SafeFirstOrDefault(a => a.OperationType.Key == OperationTypesViewEnum.SpecialOperationsWithDayMenu).LoadOperations(true, SelectedOperationsTypes.Select(b => b.Type).ToList(), false);
    List<string> selectedoperationTypes = SelectedOperationsTypes.Select(a => a.Type.GetStringValue()).ToList();

    StringBuilder selectedOperationsTypesStringBuilder = new StringBuilder();
    foreach (string op in selectedoperationTypes)
    {
        selectedOperationsTypesStringBuilder.Append(op);
        selectedOperationsTypesStringBuilder.Append(";");
    }

    await (await ConfigurationServiceLoader.GetConfigurationServiceAsync()).SetSelectedOperationTypesAsync(selectedOperationsTypesStringBuilder.ToString());
}

private void OnCancelSelectOperationsTypes()
{

}

/// <summary>
/// Refreshes the contextual options of the long-list menu after the page or amounts mode changes.
/// </summary>
[DependsOn(nameof(CurrentPage))]
        private async Task UpdateContextOptionsAsync()
        {
            await UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.LongList);
        }

/// <summary>
/// Reloads the current page with a null type list and justOneAmount set to true, then refreshes the
/// menu; when there is no page, nothing happens.
/// </summary>
private async Task ShowOnlyAmountsModeAsync()
        {
            if (CurrentPage != null)
            {
                CurrentPage.LoadOperations(true, null, true);
                await UpdateContextOptionsAsync();
            }
        }
    }
}
