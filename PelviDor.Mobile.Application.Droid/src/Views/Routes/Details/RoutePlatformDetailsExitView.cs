namespace PelviDor.Mobile.Application.Droid.Views.Routes.Details
{
    using Android.Runtime;
    using PelviDor.Mobile.Application.Droid.Views.Base;
    using PelviDor.Mobile.Application.ViewModels;
    using PelviDor.Mobile.Application.ViewModels.RouteDetails;
    using MvvmCross.Platforms.Android.Presenters.Attributes;

    /// <summary>
    /// A view for displaying the RoutePlatformDetailsExit view and the fragment that constructs it.
    /// </summary>
    [Register("pelvidor.mobile.application.droid.views.routes.RoutePlatformDetailsExitView")]
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.contentFrame, addToBackStack: true)]
    public class RoutePlatformDetailsExitView : PelviDorHostedFragmentView<RoutePlatformDetailsExitViewModel>
    {
    }
}
