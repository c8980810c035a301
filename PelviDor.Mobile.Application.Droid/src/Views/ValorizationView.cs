/*
 * Shows the valorization screen inside HostView for ValorizationViewModel. It only adds a
 * subscription, so a NotificationCancelMessage published in the ServiceAmounts context runs the
 * base OnCancelAsync.
 */
using Android.Runtime;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.HostContent, true)]
    [Register("pelvidor.mobile.application.droid.views.ValorizationView")]
    public class ValorizationView : PelviDorHostedFragmentView<ValorizationViewModel>
    {
        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<Presentation.Logic.Common.Notifications.NotificationCancelMessage>(OnCancelAsync, PresentationContainer.ServiceAmounts.Context);
        }
    }
}
