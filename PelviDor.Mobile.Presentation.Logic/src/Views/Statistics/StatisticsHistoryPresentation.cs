/*
 * Builds a day-by-day statistics view for display. InitializeAsync awaits the shared
 * StatisticsList and turns each day's entries into a DailyStatisticsPresentation with formatted
 * StatisticPresentation rows. It then sets a localized last-update label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common;
using MvvmCross.Localization;

namespace PelviDor.Mobile.Presentation.Logic.Views.Statistics
{
    public class DailyStatisticsPresentation
    {
        public string Title { get; set; }

        /// <summary>
        /// True only for a non-null, non-empty list, so a day without entries can be told apart.
        /// </summary>
        public bool HasStatistics => Statistics != null && Statistics.Count > 0;

        public IList<StatisticPresentation> Statistics { get; set; }
    }

    public class StatisticPresentation
    {
        public string Description { get; set; }
        
        public string Value { get; set; }
    }

    public class StatisticsHistoryPresentation : PresentationBase
    {
        public IList<DailyStatisticsPresentation> DailyStatistics { get; private set; }
        
        public string LastUpdate { get; private set; }

        public StatisticsHistoryPresentation(string context)
            : base(context)
        {
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // A new list on each call, so initializing again replaces the days instead of
            // appending to them.
            DailyStatistics = new List<DailyStatisticsPresentation>();

            var instance = await StatisticsList.Instance;
            var stats = instance.GetStatistics();
            // Days are sorted earliest first, and each day's rows by their Order value.
            foreach (var s in stats.OrderBy(st => st.Key))
            {
                var stats2 = new List<StatisticPresentation>();
                foreach (var s2 in s.Value.OrderBy(st => st.Order))
                {
                    stats2.Add(new StatisticPresentation()
                    {
                        Description = s2.Description,
                        Value = $"{s2.Value:####0.##}"
                    });
                }

                DailyStatistics.Add(new DailyStatisticsPresentation()
                {
                    Title = s.Key.ToString("dddd dd MMM"),
                    Statistics = stats2
                });
            }

            var lastUpdate = instance.LastUpdate;
            // DateTime.MinValue means no update has happened, so the not-OK text is shown;
            // otherwise the date fills the OK text's placeholder.
            LastUpdate = lastUpdate == DateTime.MinValue
                ? TextSource.GetText("Label_Page_Title_LastUpdateNOK_Statistics")
                : string.Format(TextSource.GetText("Label_Page_Title_LastUpdateOK_Statistics"), lastUpdate);
        }
    }
}
