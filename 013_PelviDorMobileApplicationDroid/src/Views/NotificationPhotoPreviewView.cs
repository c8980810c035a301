using Android.Runtime;
using Android.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Preview;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace PelviDor.Mobile.Application.Droid.Views
{
    /// <summary>
    /// Photo preview screen for notifications, always shown as a fresh fragment instance.
    /// </summary>
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.FLHostFragmentsContainer, addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.NotificationPhotoPreviewView")]
    public class NotificationPhotoPreviewView : PelviDorHostedFragmentView<NotificationPhotoPreviewViewModel>
    {
        public override bool AlwaysReplaceFragment => true;
    }
}
