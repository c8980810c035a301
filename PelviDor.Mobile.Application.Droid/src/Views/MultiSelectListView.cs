namespace PelviDor.Mobile.Application.Droid.Views
{
    using Android.Runtime;
    using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
    using PelviDor.Mobile.Application.Droid.Views.Base;
    using PelviDor.Mobile.Application.ViewModels;
    using MvvmCross.Platforms.Android.Presenters.Attributes;

    /// <summary>
    /// A view for displaying the MultiSelectList view (the options of an incident's multi-select list) and the fragment that constructs it.
    /// </summary>
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.contentFrame, addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.MultiSelectListView")]
    public class MultiSelectListView : PelviDorHostedFragmentView<MultiSelectListViewModel>
    {
    }
}
