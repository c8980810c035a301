using Android.Content;
using Android.Util;
using Android.Widget;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    /// <summary>
    /// Licence-plate text box of the load/unload vehicle screens. The error target binding registered in Setup shows the view model's validation message
    /// through SetCustomError.
    /// </summary>
    public class LoadVehiclesLicensePlateEditText : EditText
    {
        public LoadVehiclesLicensePlateEditText(Context context) : base(context)
        {
        }

        public LoadVehiclesLicensePlateEditText(Context context, IAttributeSet attrs) : base(context, attrs)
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
