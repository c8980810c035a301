/*
 * Holds a configuration entry's minimum and maximum date as properties that raise change
 * notifications, filled from a ConfigurationDate once the base model has loaded its shared fields.
 * The setters use DateTime inequality, which compares ticks only, so the same instant with a
 * different Kind raises no notification. LoadProperties awaits the base load before it copies both
 * dates.
 */
using System;
using System.Linq.Expressions;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    /// <summary>
    /// Date setting limited by a minimum and maximum date.
    /// </summary>
    public class ConfigurationDateModel : ConfigurationModel
    {
        #region Attributes
        DateTime _minDate;
        DateTime _maxDate;
        #endregion
        #region Properties
        public DateTime MinDate
        {
            get => _minDate;
            set
            {
                if (_minDate != value)
                {
                    _minDate = value;
                    RaisePropertyChanged(() => MinDate);
                }
            }
        }
        public DateTime MaxDate
        {
            get => _maxDate;
            set
            {
                if (_maxDate != value)
                {
                    _maxDate = value;
                    RaisePropertyChanged(() => MaxDate);
                }
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// configurationBase must be a ConfigurationDate. Any other type makes the cast null and
        /// the reads throw.
        /// </summary>
        public async override Task LoadProperties(ConfigurationBase configurationBase)
        {
            await base.LoadProperties(configurationBase);
            // MinDate is set before MaxDate, so a listener that reacts to the MinDate change still
            // sees the old MaxDate.
            MinDate = (configurationBase as ConfigurationDate).MinDate;
            MaxDate = (configurationBase as ConfigurationDate).MaxDate;
        }
        #endregion
    }
}
