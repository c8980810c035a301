/*
 * Drives a stepped slider for a delay held in milliseconds. ProgressValue is the slider position,
 * and position p stands for p * 100 + 100 ms. Setting ProgressValue passes the position to
 * EfectiveValue, whose setter builds text ending in "ms", and GetValue strips that suffix to give
 * the milliseconds to store. LoadProperties turns the stored delay and the configured maximum into
 * positions after the base has copied the shared fields.
 */
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationNumericContinuousBarcodeDelayModel : ConfigurationModel
    {
        #region Private Members

        private decimal _minValue;
        /// <summary>
        /// Top slider position, not milliseconds: the configured maximum / 100 - 1, so 1000 becomes
        /// 9.
        /// </summary>
        private int _maxValue;
        private int _decimalPlaces;

        private int _progressValue;
        private string _efectiveValue;

        #endregion Private Members

        #region Properties

        /// <summary>
        /// Gets or sets the min value
        /// </summary>
        public decimal MinValue
        {
            get => _minValue;
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    RaisePropertyChanged(() => MinValue);
                }
            }
        }

        /// <summary>
        /// Gets or sets the max value
        /// </summary>
        public int MaxValue
        {
            get => _maxValue;
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    RaisePropertyChanged(() => MaxValue);
                }
            }
        }

        /// <summary>
        /// Gets or sets the decimal places
        /// </summary>
        public int DecimalPlaces
        {
            get => _decimalPlaces;
            set
            {
                if (_decimalPlaces != value)
                {
                    _decimalPlaces = value;
                    RaisePropertyChanged(() => DecimalPlaces);
                }
            }
        }

        /// <summary>
        /// Gets or sets the progress value
        /// </summary>
        public int ProgressValue
        {
            get => _progressValue;
            set
            {
                if (_progressValue != value)
                {
                    _progressValue = value;
                    // The text is refreshed before the position notification, so a view reacting
                    // to ProgressValue already sees it.
                    EfectiveValue = value.ToString();
                    RaisePropertyChanged(() => ProgressValue);
                }
            }
        }

        /// <summary>
        /// Gets or sets the effective value
        /// </summary>
        public string EfectiveValue
        {
            get => _efectiveValue;
            set
            {
                // The incoming number is compared with stored text ending in "ms", so the text is
                // normally rebuilt on each set.
                if (_efectiveValue != value)
                {
                    int val = 0;
                    // Takes a position: position 0 shows 100ms and position 2 shows 300ms. A
                    // non-numeric string throws FormatException.
                    if (Convert.ToInt32(value) == 0)
                    {
                        val = 100;
                    }
                    else
                    {
                        val = Convert.ToInt32(value) * 100;
                        val = val + 100;
                    }
                    _efectiveValue = $"{val}ms";
                    RaisePropertyChanged(() => EfectiveValue);
                }
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Load Properties
        /// </summary>
        public override async Task LoadProperties(ConfigurationBase configurationBase)
        {
            await base.LoadProperties(configurationBase);
            var maxVal = Convert.ToInt32((configurationBase as ConfigurationNumeric).MaxValue);
            MaxValue = (maxVal / 100) - 1;

            // Stored 0 and 100 both map to position 0, with the text set directly because an
            // unchanged position skips its setter. Other values use integer division, so 250 lands
            // on position 1 and shows 200ms.
            if (configurationBase.Value == "0")
            {
                ProgressValue = 0;
                EfectiveValue = "0";
            }
            else if (configurationBase.Value == "100")
            {
                ProgressValue = 0;
                EfectiveValue = "0";
            }
            else
            {
                // Stored 500 sets position 4, which shows 500ms.
                ProgressValue = (Convert.ToInt32(configurationBase.Value) / 100) - 1;
                EfectiveValue = ProgressValue.ToString();
            }

            // The setters notify only on change, so the position is announced explicitly to
            // refresh bound sliders even when it stayed the same.
            await ((MvxNotifyPropertyChanged)this).RaisePropertyChanged(() => ProgressValue);

            // Another entry type makes these casts null and throws NullReferenceException.
            DecimalPlaces = (configurationBase as ConfigurationNumeric).DecimalPlaces;
            MinValue = (configurationBase as ConfigurationNumeric).MinValue;
        }

        /// <summary>
        /// Get Value from EfectiveValue
        /// </summary>
        public string GetValue()
        {
            // Gives the delay in milliseconds, not the position: "300ms" becomes "300".
            return EfectiveValue.Replace("ms", "");
        }

        #endregion Public Methods
    }
}
