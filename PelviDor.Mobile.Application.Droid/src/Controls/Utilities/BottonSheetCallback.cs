using Android.Support.Design.Widget;
using Android.Views;

namespace PelviDor.Mobile.Application.Droid.Controls.Utilities
{
    /// <summary>
    /// Callback of the host's bottom sheet. The sheet's size and visibility are set by the host
    /// (SetBottomSheetBehaviour), so dragging and state changes need no extra handling.
    /// </summary>
    public class BottonSheetCallback : BottomSheetBehavior.BottomSheetCallback
    {
        public override void OnSlide(View bottomSheet, float slideOffset)
        {
        }

        public override void OnStateChanged(View bottomSheet, int newState)
        {
        }
    }
}
