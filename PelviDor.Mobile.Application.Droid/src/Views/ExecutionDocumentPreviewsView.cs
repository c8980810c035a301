using Android.OS;
using Android.Runtime;
using Android.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Preview.Execution;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace PelviDor.Mobile.Application.Droid.Views
{
    /// <summary>
    /// Previews screen whose pages live in a view pager hosted by this fragment.
    /// </summary>
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.FLHostFragmentsContainer, addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.ExecutionDocumentPreviewsView")]
    public class ExecutionDocumentPreviewsView : PelviDorHostedFragmentView<ExecutionDocumentPreviewsViewModel>
    {
        /// <summary>
        /// Forces a new fragment instance rather than reusing an existing one on navigation.
        /// </summary>
        public override bool AlwaysReplaceFragment => true;

        #region Fragment Lifecycle methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // Pager pages must use the child fragment manager so they belong to this fragment;
            // each is an execution's preview page, as on the signature previews.
            SetChildFragmentManagerInViewPagerAdapter(view, Resource.Id.VPPageContainer, Resource.Layout.page_execution_signature_preview_content);
            return view;
        }

        #endregion
    }
}
