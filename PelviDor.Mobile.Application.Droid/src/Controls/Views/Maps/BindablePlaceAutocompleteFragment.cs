/*
 * A Places autocomplete fragment registered under a lowercase Java name so it can be used in
 * layouts. The handle constructor lets the runtime wrap an existing Java instance.
 */
using Android.Runtime;
using Google.Places;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.Maps
{
    [Register("pelvidor.mobile.application.droid.controls.views.maps.BindablePlaceAutocompleteFragment")]
    public class BindablePlaceAutocompleteFragment : AutocompleteSupportFragment
    {
        public BindablePlaceAutocompleteFragment()
        {
        }

        public BindablePlaceAutocompleteFragment(System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
