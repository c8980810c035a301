namespace PelviDor.Mobile.Application.Droid.Views.Routes.Vehicle
{
    using Android.Runtime;
    using PelviDor.Mobile.Application.Core.ViewModels;
    using PelviDor.Mobile.Application.Core.ViewModels.Routes.Vehicles;
    using PelviDor.Mobile.Application.Droid.Views.Base;
    using PelviDor.Mobile.Application.ViewModels;
    using MvvmCross.Platforms.Android.Presenters.Attributes;

    /// <summary>
    /// A view for displaying the AddVehicleEntry view and the fragment that constructs it.
    /// </summary>
    [Register("pelvidor.mobile.application.droid.views.Routes.Vehicle.AddVehicleEntryView")]
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.contentFrame, addToBackStack: true)]
    public class AddVehicleEntryView : PelviDorHostedFragmentView<AddVehicleEntryViewModel>
    {
    }
}
