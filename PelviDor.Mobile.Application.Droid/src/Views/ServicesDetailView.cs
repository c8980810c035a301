/*
 * Shows a service's details inside HostView as pages of a view pager with a page indicator. On
 * resume the list is updated when the view model reports that it should refresh. Cancel messages
 * in the ServiceDetails context go to the base OnCancelAsync. A force-visible message scrolls the
 * pager to the given page, and an online-cancel message returns to the main screen through
 * GoToMainCommand. SendAddressToClipboard copies the customer address when the given text contains
 * it and then posts an info notification.
 */
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Logic.Operation;
using JalvaNex.Libraries.Core.Exceptions;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Droid.Support.V4.Components.Adapters;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using Plugin.CurrentActivity;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.HostContent, true)]
    [Register("pelvidor.mobile.application.droid.views.ServicesDetailView")]
    public class ServicesDetailView : PelviDorHostedFragmentView<ServicesDetailViewModel>
    {
        /// <summary>
        /// Resolved from the IoC container on every read, not cached.
        /// </summary>
        protected INotificationService NotificationManager => MvvmCross.Mvx.IoCProvider.Resolve<INotificationService>();

        public ITextLanguageBinder TextSource => MvvmCross.Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        public override bool AlwaysReplaceFragment => true;

        public override void OnResume()
        {
            base.OnResume();

            if (TypedViewModel.ShouldRefreshList())
            {
                // Runs only when ShouldRefreshList returns true, and passes true to the update.
                TypedViewModel.UpdateServicesDetailList(true);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View mainView = base.OnCreateView(inflater, container, savedInstanceState);

            // Wires the child fragment manager into the pager adapter, with its page-indicator
            // layout.
            SetChildFragmentManagerInViewPagerAdapter(mainView, Resource.Id.servicesDetailViewPager, Resource.Layout.servicesDetailViewPageIndicator);

            return mainView;
        }

        #region Managing messages on the view

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            // The cancel message is handled only in the ServiceDetails context, while the other
            // two use the default context.
            SubscribeEvent<Presentation.Logic.Common.Notifications.NotificationCancelMessage>(OnCancelAsync, PresentationContainer.ServiceDetails.Context);
            SubscribeEvent<NotificationForceItemVisibleMessage>(OnForceItemVisibleAsync, Constants.Presentation.ContextType.Default);
            SubscribeEvent<NotificationServiceDetailsCancelMessage>(OnCancelServiceOnlineAsync, Constants.Presentation.ContextType.Default);
        }

        #region NotificationForceItemVisibleMessage

        /// <summary>
        /// The pager changes are posted through RunOnUiThread. Nothing happens when the fragment
        /// has no activity, the message is null, or the pager isn't found. The pager smooth-scrolls
        /// to ItemPosition, and the adapter is then notified so its pages rebind.
        /// </summary>
        private Task OnForceItemVisibleAsync(NotificationForceItemVisibleMessage msg)
        {
            if (Activity != null)
            {
                Activity.RunOnUiThread(() =>
                    {
                        if (msg != null)
                        {
                            // Mover a la posición indicada.

                            FragmentViewPager viewPager = Activity.FindViewById<FragmentViewPager>(Resource.Id.servicesDetailViewPager);
                            if (viewPager != null)
                            {
                                viewPager.SetCurrentItem(msg.ItemPosition, true);

                                viewPager.RefreshDrawableState();
                                ((viewPager.Adapter as FragmentViewPagerStateAdapter)).NotifyDataSetChanged();
                            }
                        }
                    }
                );
            }

            return Task.FromResult(true);
        }

        private Task OnCancelServiceOnlineAsync(NotificationServiceDetailsCancelMessage msg)
        {
            TypedViewModel.GoToMainCommand.Execute();

            return Task.FromResult(true);
        }
        #endregion

        #endregion
        #region Actions

        /// <summary>
        /// Returns without copying when the current detail is online and its Details are empty.
        /// Copying needs the text to contain the trimmed address, zip code and location. The
        /// untrimmed parts are then joined with ", ". For example, "Main St 5", "28001" and "Town",
        /// with text "Main St 5 28001 Town", give "Main St 5, 28001, Town".
        /// </summary>
        public void SendAddressToClipboard(string text)
        {
            if (TypedViewModel.CurrentDetail.IsOnline && TypedViewModel.CurrentDetail.Details.IsEmpty)
            {
                return;
            }
            string address = TypedViewModel.CurrentDetail.Details.Service.GetCustomerAddress();
            string zipCode = TypedViewModel.CurrentDetail.Details.Service.GetCustomerAddressZipCode();
            string location = TypedViewModel.CurrentDetail.Details.Service.GetCustomerAddressLocation();
            if (text.Contains(address.Trim()) && text.Contains(zipCode.Trim()) && text.Contains(location.Trim()))
            {
                // The clipboard write and the notification are both started without awaiting. The
                // notification is published from a thread-pool task through Task.Run.
                _ = Clipboard.SetTextAsync($"{address}, {zipCode}, {location}");
                _ = Task.Run(async () =>
                  {
                      await NotificationManager.PublishInfoNotificationAsync(TypedViewModel.TextSource.GetText("Message_Error_AddressCopiedToClipboard"), NotificationModeEnum.BottomOfScreen);
                  });
            }
        }
        #endregion

    }

}
