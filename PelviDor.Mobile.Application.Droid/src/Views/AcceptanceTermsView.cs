/*
 * Shows the acceptance terms as a fragment inside the host activity, with a view pager whose pages
 * load through the child fragment manager. It listens for a cancel message, only in the signature
 * context, and for a rotate-signature message that flips the activity between portrait and reverse
 * portrait. OnResume sets reverse portrait again when the view model reports the display as
 * rotated, so the flipped state is restored when the fragment comes back.
 */
using Android.Content.PM;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using PelviDor.Mobile.Application.Core;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Droid.Views.Base;

namespace PelviDor.Mobile.Application.Droid.Views
{
    /// <summary>
    /// Presented in the adgv_fragment_container of the activity hosting HostViewModel; the true
    /// argument adds it to the back stack.
    /// </summary>
    [MvxFragmentPresentation(
          typeof(HostViewModel),
          Resource.Id.adgv_fragment_container,
          true)]
    [Register("pelvidor.mobile.application.droid.views.AcceptanceTermsView")]
    public class AcceptanceTermsView : PelviDorHostedFragmentView<AcceptanceTermsViewModel>
    {

        #region MEssage Events

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            // The context argument limits cancel handling to messages raised within the signature
            // context.
            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, PresentationContainer.Signature.Context);
            SubscribeEvent<NotificationRotateSignatureMessage>(OnRotateSignatureAsync);
        }

        #endregion

        #region Metodos
    
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            //Adding the fragment manager to the viewPager so the fragments inside this can be loaded properly
            SetChildFragmentManagerInViewPagerAdapter(view, Resource.Id.view_acceptance_terms_vp_contents, Resource.Layout.page_acceptance_terms_content);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            if (TypedViewModel.IsDisplayRotated)
            {
                Activity.RequestedOrientation = ScreenOrientation.ReversePortrait;
            }
        }

        private Task OnRotateSignatureAsync(NotificationRotateSignatureMessage msg)
        {
            // Any orientation other than Portrait, including an unset one, is switched to
            // Portrait, so the first toggle from an unset state goes to Portrait rather than to
            // reverse portrait.
            if (Activity.RequestedOrientation == Android.Content.PM.ScreenOrientation.Portrait)
            {
                Activity.RequestedOrientation = ScreenOrientation.ReversePortrait;
            }
            else
            {
                Activity.RequestedOrientation = ScreenOrientation.Portrait;
            }

            return Task.FromResult(true);
        }
        #endregion
    }
}
