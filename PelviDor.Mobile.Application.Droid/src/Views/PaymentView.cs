/*
 * Shows the payment screen as a fragment in the host view model's content area and adds it to the
 * back stack. All of its behavior comes from the base view, except that it subscribes to cancel
 * notifications in the payment presentation context.
 */
using Android.OS;
using Android.Support.V4.App;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using KeyEvent = Android.Views.Keycode;

namespace PelviDor.Mobile.Application.Droid.Views
{    
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.entrance_host_content, addToBackStack: true)]
    [Android.Runtime.Register("pelvidor.mobile.application.droid.views.PaymentView")]
    public class PaymentView : PelviDorHostedFragmentView<PaymentViewModel>
    {
        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            // Cancel notifications reach OnCancelAsync only when they are sent in the payment
            // context.
            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, PresentationContainer.Payment.Context);
        }
    }
}
