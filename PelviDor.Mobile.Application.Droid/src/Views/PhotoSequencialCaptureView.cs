/*
 * Sequential photo capture screen, shown as a back-stacked fragment in the host's nav container
 * with a view pager of child fragments. It reuses the inherited cancel handler for the sequential
 * photos context. Whenever the photo stream changes, it rebuilds the activity's options menu so
 * the menu items follow the current stream.
 */
using Android.OS;
using Android.Views;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Threading.Tasks;
using Activity = Android.App.Activity;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.nav_container, true)]
    public class PhotoSequencialCaptureView : PelviDorHostedFragmentView<PhotoSequencialCaptureViewModel>
    {
        /// <summary>
        /// Always true, the same as in the free capture view.
        /// </summary>
        public override bool AlwaysReplaceFragment => true;

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, PresentationContainer.SequentialPhotos.Context);

            // Uses the literal DEFAULT context, unlike the cancel subscription, which uses the
            // sequential photos context.
            SubscribeEvent<NotificationPhotoStreamChangedMessage>(OnPhotoStreamChangedAsync, "DEFAULT");
        }

        private Task OnPhotoStreamChangedAsync(NotificationPhotoStreamChangedMessage obj)
        {
            ((Activity)Activity).InvalidateOptionsMenu();
            // Returns a completed task because the menu rebuild request is synchronous.
            return Task.FromResult(true);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View response = base.OnCreateView(inflater, container, savedInstanceState);

            SetChildFragmentManagerInViewPagerAdapter(response, Resource.Id.pagerPhotos, Resource.Layout.view_photo_sequencial_capture);

            return response;
        }
    }
}
