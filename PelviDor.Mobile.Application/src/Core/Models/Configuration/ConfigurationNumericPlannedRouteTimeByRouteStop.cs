/*
 * Drives a slider for a route stop time in steps of 0.5, where position p stands for p * 0.5 +
 * 0.5, never shown below 0.5. Positions, the maximum and decimal places are decimals here, so a
 * position can be fractional. Setting ProgressValue passes the position as text to EfectiveValue,
 * whose setter builds the display text with the localized stop-time label, and GetValue strips
 * that label to give the time to store. LoadProperties turns the stored time and the configured
 * maximum into positions after the base has copied the shared fields.
 */
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationNumericPlannedRouteTimeByRouteStop : ConfigurationModel
    {
        #region Private Members

        private decimal _minValue;
        /// <summary>
        /// Top slider position as a decimal: LoadProperties sets it to the configured maximum / 0.5
        /// - 1.
        /// </summary>
        private decimal _maxValue;
        private decimal _decimalPlaces;

        private decimal _progressValue;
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
        public decimal DecimalPlaces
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
        public decimal ProgressValue
        {
            get => _progressValue;
            set
            {
                if (_progressValue != value)
                {
                    _progressValue = value;
                    // ToString and Convert.ToDecimal in the text setter both use the current
                    // culture, so the position text is read back the way it was written.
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
                if (_efectiveValue != value)
                {
                    decimal val = 0;
                    // Takes a position: position 0 shows 0.5 and position 1 shows 1.0. A
                    // non-numeric string throws FormatException.
                    if (Convert.ToDecimal(value) == 0)
                    {
                        val = Convert.ToDecimal(0.5);
                    }
                    else
                    {
                        val = Convert.ToDecimal(Convert.ToDecimal(value) * Convert.ToDecimal(0.5));
                        val = Convert.ToDecimal(val + Convert.ToDecimal(0.5));
                        // Catches negative positions: -1 gives 0.0 and -0.6 gives 0.2, and both
                        // are raised to 0.5.
                        if (val < Convert.ToDecimal(0.5))
                        {
                            val = Convert.ToDecimal(0.5);
                        }
                    }
                    _efectiveValue = $"{val} {TextSource.GetText("Label_Item_Configuration_StopTime")}";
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
            var maxValue = Convert.ToDecimal((configurationBase as ConfigurationNumeric).MaxValue);
            // Decimal division keeps fractions: a maximum of 5 gives position 9, and 4.2 gives
            // 7.4.
            MaxValue = (maxValue / Convert.ToDecimal(0.5)) - 1;

            // Only the exact texts "0" and "0.5" take these branches. Any other text is parsed
            // with the current culture's number format and divided, so a stored 0.2 gives position
            // -0.6, shown as 0.5 by the floor.
            if (configurationBase.Value == "0")
            {
                ProgressValue = 0;
                EfectiveValue = "0";
            }
            else if (configurationBase.Value == "0.5")
            {
                ProgressValue = 0;
                EfectiveValue = "0";
            }
            else
            {
                // Stored 2 sets position 2 / 0.5 - 1 = 3, which reads 2.0.
                ProgressValue = (Convert.ToDecimal(configurationBase.Value) / Convert.ToDecimal(0.5)) - 1;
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
            // Gives the time, not the position: text "2.0" plus the label gives "2.0", provided
            // the label matches the one used to build the text.
            return EfectiveValue.Replace(" " + TextSource.GetText("Label_Item_Configuration_StopTime"), "");
        }

        #endregion Public Methods
    }
}
