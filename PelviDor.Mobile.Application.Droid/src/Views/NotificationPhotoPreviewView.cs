/*
 * Shows notification photos as pages of an image pager in the host container.
 * AlwaysReplaceFragment is set, and the pager adapter is moved onto this fragment's child fragment
 * manager once the view exists.
 */
using Android.Runtime;
using Android.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Preview;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace PelviDor.Mobile.Application.Droid.Views
{
    /// <summary>
    /// The screen is added to the back stack, so back returns to the screen below it in the
    /// container.
    /// </summary>
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.FLHostFragmentsContainer, addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.NotificationPhotoPreviewView")]
    public class NotificationPhotoPreviewView : PelviDorHostedFragmentView<NotificationPhotoPreviewViewModel>
    {
        public override bool AlwaysReplaceFragment => true;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // The photo is a page of the pager, an image preview, as on the manifest's preview.
            SetChildFragmentManagerInViewPagerAdapter(view, Resource.Id.VPPageContainer, Resource.Layout.ViewPagerItem_ImagePreviewViewTemplate);
            return view;
        }
    }
}
