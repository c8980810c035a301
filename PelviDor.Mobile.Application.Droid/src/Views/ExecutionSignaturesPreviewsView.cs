/*
 * Shows execution signature previews as a fragment in the host activity, paging through them with
 * a view pager whose pages are loaded by this fragment's child fragment manager.
 */
using Android.Runtime;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Preview.Execution;
using PelviDor.Mobile.Application.Droid.Views.Base;

namespace PelviDor.Mobile.Application.Droid.Views
{
    /// <summary>
    /// Presented in the fragment container of the HostViewModel activity and added to the back
    /// stack.
    /// </summary>
    [MvxFragmentPresentation(
          typeof(HostViewModel),
          Resource.Id.adgv_fragment_container,
          true)]
    [Register("pelvidor.mobile.application.droid.views.ExecutionSignaturesPreviewsView")]
    public class ExecutionSignaturesPreviewsView : PelviDorHostedFragmentView<ExecutionSignaturesPreviewsViewModel>
    {
        public override bool AlwaysReplaceFragment => true;

        /// <summary>
        /// On create view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // The base inflates the layout; the pager adapter is wired afterwards because it needs
            // the inflated view.
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            //Adding the fragment manager to the viewPager so the fragments inside this can be loaded properly
            SetChildFragmentManagerInViewPagerAdapter(view, Resource.Id.view_execution_signature_preview_vp_contents,
                Resource.Layout.page_execution_signature_preview_content);

            return view;
        }
    }
}
