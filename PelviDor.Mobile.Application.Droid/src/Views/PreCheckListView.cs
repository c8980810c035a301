/*
 * Shows the pre-checklist as a fragment in the host activity's container, added to the back stack.
 * It reacts to cancel messages only when they are raised in the pre-checklist presentation
 * context, passing them to OnCancelAsync.
 */
using Android.Runtime;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using PelviDor.Mobile.Application.Droid.Views.Base;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(
        typeof(HostViewModel),
        Resource.Id.adgv_fragment_container,
        true)]
    [Register("pelvidor.mobile.application.droid.views.PreCheckListView")]
    public class PreCheckListView : PelviDorHostedFragmentView<PreCheckListViewModel>
    {
        #region Message Events

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, PresentationContainer.PreCheckListPresentation.Context);
        }

        #endregion
    }
}
