namespace PelviDor.Mobile.Application.Droid.Views
{
    using Android.App;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using PelviDor.Mobile.Application.Core.Messages;
    using PelviDor.Mobile.Application.Droid.Views.Base;
    using PelviDor.Mobile.Application.Droid.Views.Main;
    using PelviDor.Mobile.Application.ViewModels;
    using PelviDor.Mobile.Application.ViewModels.Routes;
    using MvvmCross.Platforms.Android.Presenters.Attributes;
    using System.Threading.Tasks;

    /// <summary>
    /// A view for displaying the Routes view and the fragment that constructs it.
    /// </summary>
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.contentFrame, addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.RoutesView")]
    public class RoutesView : PelviDorHostedFragmentView<RoutesViewModel>
    {
        /// <summary>
        /// The routes search fragment.
        /// </summary>
        private RoutesSearchFragment _SearchFragment;

        /// <summary>
        /// Gets a value indicating whether the view should animate the toolbar when instantiated.
        /// </summary>
        public override bool AnimateToolbar
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Creates the view and initializes the view pagers of the view.
        /// </summary>
        /// <param name="inflater">The inflater of the view.</param>
        /// <param name="container">The container of the view.</param>
        /// <param name="savedInstanceState">The saved view state, if any.</param>
        /// <returns>The inflated view.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // Set the own's child fragment into the view page adapter, of the declared view pager
            this.SetChildFragmentManagerInViewPagerAdapter(view, Resource.Id.routesViewPager, Resource.Layout.FragmentDoNothing);

            return view;
        }

        /// <summary>
        /// Subscribes generic messages.
        /// </summary>
        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            // The handlers registered here show dialogs only; they hold the view model of this
            // view, so the dialogs bind to the same routes state.
            base.SubscribeEvent<NotificationShowRoutesSearchMessage>(this.OnShowRoutesSearchAsync);
            base.SubscribeEvent<NotificationShowRoutesVisibleFieldsMessage>(this.OnNotificationShowRoutesVisibleFieldsMessage);
        }

        /// <summary>
        /// Shows the routes search fragment.
        /// </summary>
        /// <param name="message">An object that embeds the messenger and its argument.</param>
        private Task OnShowRoutesSearchAsync(NotificationShowRoutesSearchMessage message)
        {
            // Instantiate the filter fragment
            this._SearchFragment = new RoutesSearchFragment(this.Activity);
            // The search dialog shares this view's view model, so filters chosen in it apply
            // directly to the routes list with no result passed back.
            this._SearchFragment.ViewModel = this.TypedViewModel;

            // Show the filter fragment
            this._SearchFragment.Show(this.Activity.FragmentManager, "Filter");

            // Nothing here is awaited; the dialog is shown synchronously and the returned task is
            // already complete.
            return Task.FromResult(true);
        }

        /// <summary>
        /// A new instance replaces this reference each time the message arrives; the previous
        /// dialog is not dismissed here.
        /// </summary>
        RoutesVisibleFieldsFragment _routesVisibleFieldsFragment;

        /// <summary>
        /// Shows the routes visible fields fragment.
        /// </summary>
        /// <param name="msg">The received message.</param>
        /// <returns>A completed task.</returns>
        private Task OnNotificationShowRoutesVisibleFieldsMessage(Core.Messages.NotificationShowRoutesVisibleFieldsMessage msg)
        {
            // Instantiate the visible fields fragment
            this._routesVisibleFieldsFragment = new RoutesVisibleFieldsFragment(this.Activity);
            // Shares the routes view model, so field visibility changes reach the list as soon as
            // they are made.
            this._routesVisibleFieldsFragment.ViewModel = this.TypedViewModel;

            // Show the visible fields fragment
            this._routesVisibleFieldsFragment.Show(this.Activity.FragmentManager, "VisibleFields");

            return Task.FromResult(true);
        }
    }
}
