/*
 * Presents a paged list of daily statistics. Initialize awaits the statistics history and wraps
 * each daily entry in a StatisticTypeModel together with the history's LastUpdate. On the main
 * thread it then refills StatisticTypes and selects the last page. CurrentPageTitle follows
 * CurrentPageIndex through DependsOn and reads the selected entry's title. Once the view is shown,
 * each NotificationMessagesDownloadedMessage reruns Initialize, which rebuilds the pages and moves
 * the selection back to the last one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Statistics;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Statistics;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class StatisticsViewModel : PelviDorViewModel
    {
        /// <summary>
        /// Read-only and exposed without a setter, so bindings keep one collection instance;
        /// Initialize clears and refills it rather than replacing it.
        /// </summary>
        private readonly ObservableCollection<StatisticTypeModel> _statisticTypes = new ObservableCollection<StatisticTypeModel>();

        public StatisticsViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
        }

        public ObservableCollection<StatisticTypeModel> StatisticTypes
        {
            get { return _statisticTypes; }
        }

        private int _currentPageIndex;
        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
            set
            {
                if (_currentPageIndex != value)
                {
                    _currentPageIndex = value;
                    RaisePropertyChanged(() => CurrentPageIndex);
                }
            }
        }

        [DependsOn(nameof(CurrentPageIndex))]
        public string CurrentPageTitle
        {
            get
            {
                // Guards the indexer: with an empty collection, or an index past the end (index 3
                // with 3 pages), the title falls back to an empty string.
                if (!StatisticTypes.IsNullOrEmpty() && StatisticTypes.Count > CurrentPageIndex)
                {
                    return StatisticTypes[CurrentPageIndex].PageTitle;
                }
                return "";
            }
        }

        /// <summary>
        /// Home and back both lead to the main screen.
        /// </summary>
        protected override void OnHome()
        {
            OnGoToMain();
        }

        protected override void OnBack()
        {
            OnGoToMain();
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            await PresentationContainer.StatisticsHistory.InitializeAsync();

            // The list is built separately so the bound collection changes only once, on the main
            // thread.
            var statisticTypes = new List<StatisticTypeModel>();

            PresentationContainer.StatisticsHistory.DailyStatistics.SafeForEach((DailyStatisticsPresentation s) =>
            {
                statisticTypes.Add(new StatisticTypeModel(this, s, PresentationContainer.StatisticsHistory.LastUpdate));
            });

            // Example: 4 entries give page 3, and no entries give 0, which CurrentPageTitle maps
            // to an empty title.
            var lastPage = statisticTypes.Count > 0 ? statisticTypes.Count - 1 : 0;

            InvokeOnMainThread(() =>
            {
                StatisticTypes.SafeClear();
                StatisticTypes.SafeAddRange(statisticTypes);
                CurrentPageIndex = lastPage;
            });
        }

        protected override async Task OnViewShownAsync()
        {
            await base.OnViewShownAsync();

            SubscribeEvent<NotificationMessagesDownloadedMessage>(OnMessagesDownloadedMessage);
        }

        private async Task OnMessagesDownloadedMessage(NotificationMessagesDownloadedMessage msg)
        {
            await Initialize();
        }
    }
}
