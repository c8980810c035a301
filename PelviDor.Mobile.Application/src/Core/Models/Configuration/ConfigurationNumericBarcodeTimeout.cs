/*
 * Drives a stepped slider for a timeout held in seconds. ProgressValue is the slider position, and
 * position p stands for p * 5 + 5 seconds. Setting ProgressValue passes the position to
 * EfectiveValue, whose setter builds the display text with the localized seconds label, and
 * GetValue strips that label again to give the seconds to store. LoadProperties turns the stored
 * seconds and the configured maximum into positions after the base has copied the shared fields.
 */
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationNumericBarcodeTimeout : ConfigurationModel
    {
        #region Private Members

        private decimal _minValue;
        /// <summary>
        /// Holds the top slider position, not seconds: LoadProperties sets it to the configured
        /// maximum / 5 - 1, so 60 becomes 11.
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
                    // to ProgressValue already sees the new text.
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
                // The incoming number is compared with the stored text, which carries the label,
                // so the text is normally rebuilt on each set.
                if (_efectiveValue != value)
                {
                    int val = 0;
                    // Takes a position, not seconds: position 0 shows 5 and position 3 shows 20. A
                    // non-numeric string throws FormatException.
                    if (Convert.ToInt32(value) == 0)
                    {
                        val = 5;
                    }
                    else
                    {
                        val = Convert.ToInt32(value) * 5;
                        val = val + 5;
                    }
                    _efectiveValue = $"{val} {TextSource.GetText("Label_Item_Configuration_Seconds")}";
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
            int maxValue = Convert.ToInt32((configurationBase as ConfigurationNumeric).MaxValue);
            MaxValue = (maxValue / 5) - 1;

            // Stored 0 and 5 both map to position 0. The position may already be 0 and skip its
            // setter, so the text is set directly as well. Other values go through integer
            // division, so a stored 22 lands on position 3 and shows 20.
            if (configurationBase.Value == "0")
            {
                ProgressValue = 0;
                EfectiveValue = "0";
            }
            else if (configurationBase.Value == "5")
            {
                ProgressValue = 0;
                EfectiveValue = "0";
            }
            else
            {
                // The position setter shows 20 / 5 - 1 = 3, which reads the stored 20, and the
                // next line sets the text again in case the position did not change.
                ProgressValue = (Convert.ToInt32(configurationBase.Value) / 5) - 1;
                EfectiveValue = ProgressValue.ToString();
            }

            // The setters notify only on change, so the position is announced here through the
            // awaitable MvvmCross overload to make bound sliders refresh even when it stayed the
            // same.
            await ((MvxNotifyPropertyChanged)this).RaisePropertyChanged(() => ProgressValue);

            // Another entry type makes the cast null and throws NullReferenceException, as it
            // already does at the maximum step.
            DecimalPlaces = (configurationBase as ConfigurationNumeric).DecimalPlaces;
            MinValue = (configurationBase as ConfigurationNumeric).MinValue;
        }

        /// <summary>
        /// Get Value from EfectiveValue
        /// </summary>
        public string GetValue()
        {
            // Returns seconds, not the position: text "20" plus the label gives "20". The label
            // must match the one used to build the text, or it stays in the result.
            return EfectiveValue.Replace(" " + TextSource.GetText("Label_Item_Configuration_Seconds"), "");
        }

        #endregion Public Methods
    }
}
