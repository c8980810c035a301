namespace PelviDor.Mobile.Application.Droid.Views.VolumesReceived
{
    using Android.Runtime;
    using PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived;
    using PelviDor.Mobile.Application.Droid.Views.Base;
    using PelviDor.Mobile.Application.ViewModels;
    using MvvmCross.Platforms.Android.Presenters.Attributes;
    
    /// <summary>
    /// A view for displaying the VolumesReceived view and the fragment that constructs it.
    /// </summary>
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.contentFrame, addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.VolumesReceivedView")]
    public class VolumesReceivedView : PelviDorHostedFragmentView<VolumesReceivedViewModel>
    {
    }
}
