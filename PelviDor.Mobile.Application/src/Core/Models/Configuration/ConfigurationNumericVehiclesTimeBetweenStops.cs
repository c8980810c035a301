/*
 * Maps a vehicle time between stops onto a slider whose positions step by 0.5, shown with a label
 * from TextSource. LoadProperties converts the stored time into a position in ProgressValue and
 * the stored limit into a top position in MaxValue. Each position change goes as text to
 * EfectiveValue, which computes position × 0.5 + 0.5, appends the label and trims a ",0" decimal
 * tail. GetValue strips the label to return the bare number.
 */
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationNumericVehiclesTimeBetweenStops : ConfigurationModel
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
        int _decimalPlaces;
        public int DecimalPlaces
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
        /// Slider position. Every change is forwarded to EfectiveValue before ProgressValue is
        /// announced.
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
        /// Takes a position as text and keeps the labelled time. For example, "2" gives 2 × 0.5 +
        /// 0.5 = 1.5, and "0" gives 0.5, matching the general formula.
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
                    if (Convert.ToInt32(value) == 0)
                        efectiveValue = Convert.ToDecimal(0.5);
                    else
                    {
                        efectiveValue = Convert.ToDecimal(value) * Convert.ToDecimal(0.5);
                        efectiveValue = efectiveValue + Convert.ToDecimal(0.5);
                    }

                    _efectiveValue = string.Format("{0} {1}", efectiveValue, TextSource.GetText("Label_Item_Configuration_TimeBetweenStop"));
                   
                    // Where the comma is the decimal separator, whole times format as, for
                    // example, "3,0", and removing ",0" shows them as "3". Halves such as "1,5"
                    // contain no ",0" and stay as they are.
                    if(_efectiveValue.Contains(",0"))
                        _efectiveValue = _efectiveValue.Replace(",0","");
                    
                    RaisePropertyChanged(() => EfectiveValue);
                }
            }
        }
        public override async Task LoadProperties(ConfigurationBase configurationBase)
        {
            await base.LoadProperties(configurationBase);

            var maxValueStep = Convert.ToDecimal((configurationBase as ConfigurationNumeric).MaxValue);
            // Converts the limit to the top position. For example, a limit of 8 gives 8 / 0.5 - 1
            // = 15, which shows 8.
            this.MaxValue = maxValueStep / Convert.ToDecimal(0.5) - 1;

            // Stored "0" and "0.5" go straight to position 0, shown as 0.5. Other values are
            // parsed with commas turned into dots under en-US.
            if (!(configurationBase.Value == "0"))
            {
                if (!(configurationBase.Value == "0.5"))
                {
                    // ProgressValue is the stored value divided by 0.5, minus 1, and the next line
                    // sets EfectiveValue from that position.
                    // Example: "2" gives position 3, which shows 2.
                    this.ProgressValue = decimal.Parse(configurationBase.Value.Replace(",", "."), new CultureInfo("en-US")) / Convert.ToDecimal(0.5) - 1;
                    // Needed because the ProgressValue setter skips EfectiveValue when the
                    // position is unchanged.
                    this.EfectiveValue = ProgressValue.ToString();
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

            // Raised unconditionally so bound views refresh after loading even when the position
            // did not change.
            await base.RaisePropertyChanged(() => ProgressValue);
            this.DecimalPlaces = (configurationBase as ConfigurationNumeric).DecimalPlaces;
            // MinValue is copied as stored, unlike MaxValue, which was converted to a position.
            this.MinValue = (configurationBase as ConfigurationNumeric).MinValue;
        }
        public string GetValue()
        {
            // Strips the space and label that EfectiveValue appended, leaving only the number text
            // in whatever decimal separator it was formatted with, for example 1.5 or 1,5.
            return this.EfectiveValue.Replace(" " + TextSource.GetText("Label_Item_Configuration_TimeBetweenStop"), "");
        }
    }
}
