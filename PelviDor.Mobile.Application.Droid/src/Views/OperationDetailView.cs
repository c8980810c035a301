/*
 * Shows operation details as a back-stacked fragment in the host's nav container, with the content
 * paged through a view pager of child fragments. Back presses are handed to the view model's back
 * command. A data-ready notification for the operations history context rebuilds the options menu.
 */
using Android.OS;
using Android.Views;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Common;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Threading.Tasks;
using Activity = Android.App.Activity;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.nav_container, true)]
    public class OperationDetailView : PelviDorHostedFragmentView<OperationDetailViewModel>
    {

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View response = base.OnCreateView(inflater, container, savedInstanceState);

            SetChildFragmentManagerInViewPagerAdapter(response, Resource.Id.pagerOperations, Resource.Layout.view_operation_detail_page);

            return response;
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationDataReadyMessage>(OnDataReadyAsync, PresentationContainer.OperationsHistory.Context);
        }

        protected override bool OnBackPressed()
        {
            TypedViewModel.BackCommand.Execute();
            // Returning true marks the press as handled, so the view model's command alone decides
            // where navigation goes.
            return true;
        }

        /// <summary>
        /// Makes the activity recreate its options menu so the menu items reflect the data that is
        /// now ready.
        /// </summary>
        private Task OnDataReadyAsync(NotificationDataReadyMessage message)
        {
            ((Activity)Activity).InvalidateOptionsMenu();
            return Task.FromResult(true);
        }
    }
}
