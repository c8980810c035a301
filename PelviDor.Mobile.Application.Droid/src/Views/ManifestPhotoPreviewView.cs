/*
 * Shows manifest photos as pages of a pager inside the host container. AlwaysReplaceFragment is
 * set. Once the view exists, the pager adapter is moved onto this fragment's child fragment
 * manager with the image preview page layout.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Preview;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace PelviDor.Mobile.Application.Droid.Views
{
    /// <summary>
    /// The screen is added to the back stack, so back returns to the previous screen in the host
    /// container.
    /// </summary>
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.FLHostFragmentsContainer, addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.ManifestPhotoPreviewView")]
    public class ManifestPhotoPreviewView : PelviDorHostedFragmentView<ManifestPhotoPreviewViewModel>
    {
        public override bool AlwaysReplaceFragment => true;

        #region Fragment Lifecycle methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // Pages are bound to this fragment's child manager so they are torn down with it; each
            // is an image preview.
            SetChildFragmentManagerInViewPagerAdapter(view, Resource.Id.VPPageContainer, Resource.Layout.ViewPagerItem_ImagePreviewViewTemplate);
            return view;
        }

        #endregion
    }
}
