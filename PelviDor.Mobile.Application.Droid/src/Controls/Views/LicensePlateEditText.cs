using Android.Content;
using Android.Util;
using Android.Widget;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    /// <summary>
    /// Text box of a vehicle's licence plate. The error target binding registered in Setup shows the view model's validation message
    /// through SetCustomError.
    /// </summary>
    public class LicensePlateEditText : EditText
    {
        public LicensePlateEditText(Context context) : base(context)
        {
        }

        public LicensePlateEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Shows the message as the field's error; an empty message clears it.
        /// </summary>
        public void SetCustomError(string message)
        {
            Error = string.IsNullOrEmpty(message) ? null : message;
        }
    }
}
