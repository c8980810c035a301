/*
 * Anomaly selection screen with no members of its own: the hosted fragment base class supplies its
 * behaviour, and the attribute places it in the host container on the back stack.
 */
using Android.Runtime;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.Droid.Views.Base;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.FLHostFragmentsContainer, addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.AssignAnomalyView")]
    public class AnomalySelectionView : PelviDorHostedFragmentView<AnomalySelectionViewModel>
    {
    }
}
