/*
 * Maps a car speed factor onto a slider whose positions step by 0.1. LoadProperties converts the
 * stored factor into a position in ProgressValue and the stored upper limit into a top position in
 * MaxValue. A position written to ProgressValue goes as text to EfectiveValue, which keeps the
 * factor position × 0.1 + 0.1. GetValue returns that factor text.
 */
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationNumericRoutePlanningSpeedFactorCar : ConfigurationModel
    {
        decimal _minValue;
        public decimal MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    RaisePropertyChanged(() => MinValue);
                }
            }
        }
        decimal _maxValue;
        public decimal MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    RaisePropertyChanged(() => MaxValue);
                }
            }
        }
        decimal _decimalPlaces;
        public decimal DecimalPlaces
        {
            get
            {
                return _decimalPlaces;
            }
            set
            {
                if (_decimalPlaces != value)
                {
                    _decimalPlaces = value;
                    RaisePropertyChanged(() => DecimalPlaces);
                }
            }
        }
        decimal _progressValue;
        /// <summary>
        /// Slider position rather than the factor. Each change is pushed to EfectiveValue first,
        /// then ProgressValue is announced.
        /// </summary>
        public decimal ProgressValue
        {
            get
            {
                return _progressValue;
            }
            set
            {
                if (_progressValue != value)
                {
                    _progressValue = value;
                    EfectiveValue = value.ToString();
                    RaisePropertyChanged(() => ProgressValue);
                }
            }
        }
        string _efectiveValue;
        /// <summary>
        /// Written with a position, read back as the factor. For example, "9" is kept as 1.0 (9 ×
        /// 0.1 + 0.1), and "0" is kept as 0.1.
        /// </summary>
        public string EfectiveValue
        {
            get
            {
                return _efectiveValue;
            }
            set
            {
                if (_efectiveValue != value)
                {
                    var efectiveValue = default(decimal);

                    if (Convert.ToDecimal(value) == 0)
                        efectiveValue = Convert.ToDecimal(0.1);
                    else
                    {
                        efectiveValue = Convert.ToDecimal(Convert.ToDecimal(value) * Convert.ToDecimal(0.1));
                        efectiveValue = efectiveValue + Convert.ToDecimal(0.1);
                    }

                    _efectiveValue = efectiveValue.ToString();
                    RaisePropertyChanged(() => EfectiveValue);
                }
            }
        }
        public override async Task LoadProperties(ConfigurationBase configurationBase)
        {
            await base.LoadProperties(configurationBase);

            // The limit becomes the highest position. For example, a limit of 3 gives 3 / 0.1 - 1
            // = 29, and position 29 shows 3.0.
            var maxValueStep = Convert.ToDecimal((configurationBase as ConfigurationNumeric).MaxValue);
            this.MaxValue = maxValueStep / Convert.ToDecimal(0.1) - 1;

            // Stored "0" and "0,1" skip parsing and land on position 0, shown as 0.1.
            if (!(configurationBase.Value == "0"))
            {
                if (!(configurationBase.Value == "0,1"))
                {
                    // Reverses the EfectiveValue formula after turning commas into dots. For
                    // example, "1,5" gives 1.5 / 0.1 - 1 = 14, which shows 1.5 again.
                    this.ProgressValue = decimal.Parse(configurationBase.Value.Replace(",", "."), new CultureInfo("en-US")) / Convert.ToDecimal(0.1) - 1;

                    // Stored factors below 0.1 give negative positions, for example "0.02" gives
                    // -0.8, so the position is raised to 0.
                    if (this.ProgressValue < 0)
                        this.ProgressValue = 0;

                    // Set explicitly because the ProgressValue setter leaves EfectiveValue alone
                    // when the position is unchanged.
                    this.EfectiveValue = this.ProgressValue.ToString();
                }
                else
                {
                    this.ProgressValue = 0;
                    this.EfectiveValue = "0";
                }
            }
            else
            {
                this.ProgressValue = 0;
                this.EfectiveValue = "0";
            }

            // Announced regardless of change so bound views refresh after loading.
            await base.RaisePropertyChanged(() => ProgressValue);
            this.DecimalPlaces = (configurationBase as ConfigurationNumeric).DecimalPlaces;
            // MinValue is taken as stored, while MaxValue above was converted to a position.
            this.MinValue = (configurationBase as ConfigurationNumeric).MinValue;
        }
        public string GetValue()
        {
            return this.EfectiveValue;
        }
    }
}
