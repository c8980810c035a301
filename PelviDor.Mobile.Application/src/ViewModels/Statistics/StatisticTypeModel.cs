/*
 * Holds one daily statistics block for display under the statistics parent view model. Title and
 * statistic list come from a DailyStatisticsPresentation, and the subtitle comes from the caller.
 * All three are set only in the constructor and exposed through getter-only properties.
 */
using System.Collections.Generic;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Presentation.Logic.Views.Statistics;

namespace PelviDor.Mobile.Application.ViewModels.Statistics
{
    /////////////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>    Statistic type model. </summary>
    /////////////////////////////////////////////////////////////////////////////////////////////////

    public class StatisticTypeModel : PelviDorChildViewModel<StatisticsViewModel>
    {        
        #region Private Members

        /// <summary>
        /// Readonly, so each value is fixed once the constructor returns.
        /// </summary>
        private readonly string _pageTitle;
        private readonly string _subTitle;
        /// <summary>
        /// Keeps the list returned by stat.Statistics as given, without copying it here.
        /// </summary>
        private readonly IList<StatisticPresentation> _statisticsList;

        #endregion // Private Members

        #region Public Properties

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Gets the PageTitle. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public string PageTitle { get { return _pageTitle; } }

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Gets the Sub Title. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public string SubTitle { get { return _subTitle; } }

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Gets the Statistics list. </summary>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public IList<StatisticPresentation> StatisticsList { get { return _statisticsList; } }

        #endregion // Public Properties

        #region Contructors

        /////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary>    Contructor. </summary>
        ///
        /// <param name="parent">       Target view model. </param>
        /// <param name="stat">         Daily statistics. </param>
        /// <param name="subTitle">     Subtitle for viewmodel. </param>
        /////////////////////////////////////////////////////////////////////////////////////////////

        public StatisticTypeModel(StatisticsViewModel parent, DailyStatisticsPresentation stat, string subTitle) : base (parent)
        {
            // A null stat leaves title, list and subtitle all null, even when a subtitle was
            // passed, so StatisticsList then returns null.
            if (!(stat is null))
            {
                _pageTitle = stat.Title;
                _statisticsList = stat.Statistics;
                _subTitle = subTitle;
            }
        }
        #endregion Contructors
    }
}
