/*
 * Captures free-form photos as a back-stacked fragment in the host's nav container, with a view
 * pager of child fragments that uses the free capture layout. Cancel notifications for the free
 * photos context go to the cancel handler inherited from the base class.
 */
using Android.OS;
using Android.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.nav_container, true)]
    public class PhotoFreeCaptureView : PelviDorHostedFragmentView<PhotoFreeCaptureViewModel>
    {
        /// <summary>
        /// Returns true unconditionally to the base class's fragment replacement check.
        /// </summary>
        public override bool AlwaysReplaceFragment => true;

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            // OnCancelAsync is inherited, so this file only sets up the subscription and its
            // context.
            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, PresentationContainer.FreePhotos.Context);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View response = base.OnCreateView(inflater, container, savedInstanceState);

            SetChildFragmentManagerInViewPagerAdapter(response, Resource.Id.pagerPhotos, Resource.Layout.view_photo_free_capture);

            return response;
        }
    }
}
