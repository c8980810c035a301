/*
 * Portrait-only activity for the list picker view model that resizes when the soft keyboard opens;
 * all behaviour comes from its base class.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [Activity(Icon = "@drawable/ic_menu_w2", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ListPickerView : PelviDorActivityView<ListPickerViewModel>
    {
    }
}
