using Android.Widget;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    /// <summary>
    /// Shows the picker's values with at least two digits: 5 is shown as "05".
    /// </summary>
    public class NumberPickerFormatter : Java.Lang.Object, NumberPicker.IFormatter
    {
        public string Format(int value)
        {
            return value.ToString("00");
        }
    }
}
