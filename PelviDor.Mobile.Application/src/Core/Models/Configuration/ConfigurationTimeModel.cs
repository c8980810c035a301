/*
 * Configuration model exposing a minimum and a maximum TimeSpan, both copied in the constructor
 * from a ConfigurationTime received as its base type; the setters raise change notifications only
 * on an actual change.
 */
using System;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationTimeModel : ConfigurationModel
    {
        #region Fields
        private TimeSpan _minTime;
        private TimeSpan _maxTime;
        #endregion

        #region Properties

        public TimeSpan MinTime
        {
            get { return _minTime; }
            set
            {
                if (_minTime != value)
                {
                    _minTime = value;
                    RaisePropertyChanged(() => MinTime);
                }
            }
        }

        public TimeSpan MaxTime
        {
            get { return _maxTime; }
            set
            {
                if (_maxTime != value)
                {
                    _maxTime = value;
                    RaisePropertyChanged(() => MaxTime);
                }
            }
        }
       

        #endregion

        #region Constructor

        public ConfigurationTimeModel(ConfigurationBase configuration)
        {
            // The as-cast yields null when configuration is not a ConfigurationTime or is itself
            // null, and reading MinTime then throws NullReferenceException; nothing checks that
            // MinTime is below MaxTime.
            MinTime = (configuration as ConfigurationTime).MinTime ;
            MaxTime = (configuration as ConfigurationTime).MaxTime;        
        }

        #endregion
    }
}
