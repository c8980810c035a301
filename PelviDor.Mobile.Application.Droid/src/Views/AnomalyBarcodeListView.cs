namespace PelviDor.Mobile.Application.Droid.Views
{
    using Android.Runtime;
    using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
    using PelviDor.Mobile.Application.Droid.Views.Base;
    using PelviDor.Mobile.Application.ViewModels;
    using MvvmCross.Platforms.Android.Presenters.Attributes;

    /// <summary>
    /// A view for displaying the AnomalyBarcodeList view (an incident's barcodes to read) and the fragment that constructs it.
    /// </summary>
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.contentFrame, addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.AnomalyBarcodeListView")]
    public class AnomalyBarcodeListView : PelviDorHostedFragmentView<AnomalyBarcodeListViewModel>
    {
    }
}
