/*
 * Drives a stepped slider for a per-parcel time held in seconds, where position p stands for p * 5
 * + 5 seconds, never shown below 5. Setting ProgressValue passes the position to EfectiveValue,
 * whose setter builds the text with the localized seconds label. GetValue strips that label to
 * give the seconds to store. LoadProperties turns the stored seconds and the configured maximum
 * into positions after the base has copied the shared fields.
 */
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationNumericPlannedRouteTimeByParcel : ConfigurationModel
    {
        #region Private Members

        private decimal _minValue;
        /// <summary>
        /// Top slider position, not seconds: the configured maximum / 5 - 1, so 120 becomes 23.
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
                // The incoming number is compared with stored text that carries the label, so the
                // text is normally rebuilt on each set.
                if (_efectiveValue != value)
                {
                    int val = 0;
                    // Takes a position: position 0 shows 5 seconds and position 2 shows 15. A
                    // non-numeric string throws FormatException.
                    if (Convert.ToInt32(value) == 0)
                    {
                        val = 5;
                    }
                    else
                    {
                        val = Convert.ToInt32(value) * 5;
                        val = val + 5;
                        // Catches negative positions: -1 gives 0 and -3 gives -10, and both are
                        // raised to 5.
                        if (val < 5)
                        {
                            val = 5;
                        }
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

            // Stored 0 and 5 both map to position 0, with the text set directly because an
            // unchanged position skips its setter. Stored 1 to 4 take the else path to position
            // -1, which the floor shows as 5 seconds.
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
                // Stored 30 sets position 30 / 5 - 1 = 5, which reads 30.
                ProgressValue = (Convert.ToInt32(configurationBase.Value) / 5) - 1;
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
            // Gives seconds, not the position: text "30" plus the label gives "30", provided the
            // label matches the one used to build the text.
            return EfectiveValue.Replace(" " + TextSource.GetText("Label_Item_Configuration_Seconds"), "");
        }

        #endregion Public Methods
    }
}
