using Android.App;
using Android.Content;
using PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.PlacePicker
{
    /// <summary>
    /// Builds the intent that opens the app's own place picker (ALVIVOPlacePickerActivity). The
    /// callers add the "GoogleApiKey" and "CountryCode" extras and start it for a result; the
    /// picker answers Result.Ok with the chosen place under the "lng" extra.
    /// </summary>
    public class ALVIVOPlacePicker
    {
        public Intent Build(Activity activity)
        {
            return new Intent(activity, typeof(ALVIVOPlacePickerActivity));
        }
    }
}
