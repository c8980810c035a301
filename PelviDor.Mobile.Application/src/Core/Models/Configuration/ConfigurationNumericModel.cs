/*
 * Holds a numeric configuration entry with its configured range and a slider position whose text
 * goes in steps of 100 milliseconds, position p reading p * 100 + 100ms. LoadProperties ignores
 * the stored value: it resets the slider to position 0 and copies the minimum, maximum and decimal
 * places unchanged from the ConfigurationNumeric entry. The stored string stays available through
 * the base Value. No method here turns the position back into a value.
 */
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationNumericModel : ConfigurationModel
    {
        #region Private Members

        private decimal _minValue;
        /// <summary>
        /// Kept as the raw configured maximum, not turned into a slider position as the stepped
        /// entries do.
        /// </summary>
        private decimal _maxValue;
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
        public decimal MaxValue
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
                    // Position 0 and position 1 both read 100ms, and position 5 reads 600ms. A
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
            // The position may already be 0 and skip its setter, so the text is also set directly
            // to the 100ms reading.
            ProgressValue = 0;
            EfectiveValue = "0";
            // The setters notify only on change, so the position is announced explicitly to
            // refresh bound sliders.
            await ((MvxNotifyPropertyChanged)this).RaisePropertyChanged(() => ProgressValue);

            // Another entry type makes these casts null and throws NullReferenceException.
            DecimalPlaces = (configurationBase as ConfigurationNumeric).DecimalPlaces;
            MinValue = (configurationBase as ConfigurationNumeric).MinValue;
            MaxValue = (configurationBase as ConfigurationNumeric).MaxValue;
        }

        #endregion Public Methods
    }
}
