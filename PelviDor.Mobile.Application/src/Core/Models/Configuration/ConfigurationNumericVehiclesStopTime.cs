/*
 * Maps a vehicle stop time onto a slider whose positions step by 5, shown with a label from
 * TextSource. LoadProperties converts the stored time into a position in ProgressValue and the
 * stored upper limit into a top position in MaxValue. A position written to ProgressValue goes as
 * text to EfectiveValue, which turns it into position × 5 + 5, never below 15, and appends the
 * label. GetValue strips the label again to return the bare number.
 */
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationNumericVehiclesStopTime : ConfigurationModel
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
        int _maxValue;
        public int MaxValue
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
        int _progressValue;
        /// <summary>
        /// Integer slider position. Each change is forwarded to EfectiveValue before ProgressValue
        /// is announced.
        /// </summary>
        public int ProgressValue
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
        /// Takes a position as text and keeps the labelled time. For example, "3" gives 3 × 5 + 5 =
        /// 20, "1" gives 10, which is raised to 15, and "0" gives 15 directly, so positions 0 to 2
        /// all show 15.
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
                    var efectiveValue = 0;

                    if (Convert.ToInt32(value) == 0)
                        efectiveValue = 15;
                    else
                    {
                        efectiveValue = Convert.ToInt32(value) * 5;
                        efectiveValue = efectiveValue + 5;

                        if (efectiveValue < 15)
                            efectiveValue = 15;
                    }
                    _efectiveValue = string.Format("{0} {1}", efectiveValue, TextSource.GetText("Label_Item_Configuration_StopTime"));
                    RaisePropertyChanged(() => EfectiveValue);
                }
            }
        }
        public override async Task LoadProperties(ConfigurationBase configurationBase)
        {
            await base.LoadProperties(configurationBase);

            var maxValueStep = Convert.ToInt32((configurationBase as ConfigurationNumeric).MaxValue);
            // Integer division turns the limit into the top position. For example, a limit of 60
            // gives 60 / 5 - 1 = 11, which shows 60, and a limit of 62 also gives 11.
            this.MaxValue = maxValueStep / 5 - 1;

            // Stored "0" and "5" go straight to position 0, shown as 15.
            if (!(configurationBase.Value == "0"))
            {
                // Stored values under 10 give a negative position, for example "3" gives 0 - 1 =
                // -1, and EfectiveValue still shows 15 through its minimum.
                if (!(configurationBase.Value == "5"))
                {
                    // ProgressValue here is the stored minutes divided by 5, minus 1, and the
                    // next line writes the same position to EfectiveValue. Example: "20" gives
                    // position 3, which shows 20.
                    this.ProgressValue = Convert.ToInt32(configurationBase.Value) / 5 - 1;
                    // Needed because the ProgressValue setter does nothing when the position
                    // equals its old value.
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

            // Raised unconditionally so bindings refresh even if the position did not change.
            await base.RaisePropertyChanged(() => ProgressValue);
            this.DecimalPlaces = (configurationBase as ConfigurationNumeric).DecimalPlaces;
            // MinValue is copied as stored, unlike MaxValue, which was converted to a position.
            this.MinValue = (configurationBase as ConfigurationNumeric).MinValue;
        }
        public string GetValue()
        {
            // Removes the space and label that EfectiveValue appended, so a shown 20 with its
            // label returns "20".
            return this.EfectiveValue.Replace(" " + TextSource.GetText("Label_Item_Configuration_StopTime"), "");
        }
    }
}
