/*
 * Shows the messages screen as a fragment in the host view model's content area, with a view pager
 * whose pages use the messages details layout. OnCreateView inflates and keeps the root view and
 * expands the app bar. OnResume later uses that kept view to set the pager's bottom padding from
 * the app bar's scroll state. Back presses go to the view model's back command, and cancel
 * notifications are listened for in the internal messages context.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using JalvaNex.Libraries.Core.ViewModels;
using JalvaNex.Libraries.Droid.Mappings;
using JalvaNex.Libraries.Droid.Messages;

namespace PelviDor.Mobile.Application.Droid.Views
{    
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.entrance_host_content, addToBackStack: true)]
    [Android.Runtime.Register("pelvidor.mobile.application.droid.views.MessagesView")]
    public class MessagesView : PelviDorHostedFragmentView<MessagesViewModel>
    {
        /// <summary>
        /// Root view kept from OnCreateView so that OnResume can find the pager, which means
        /// OnResume relies on OnCreateView having run first.
        /// </summary>
        private View _view;
        private EditText _relayEditText;

        public override bool AnimateToolbar => true;
        public override bool AlwaysReplaceFragment => true;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);
            SetChildFragmentManagerInViewPagerAdapter(_view, Resource.Id.messages_view_pager, Resource.Layout.fragment_messages_details);            
            // The app bar is looked up on the activity because it lives in the hosting layout; the
            // null-conditionals skip it when the fragment has no activity.
            var appBarLayout = Activity?.FindViewById<AppBarLayout>(Resource.Id.app_bar_layout);
            appBarLayout?.SetExpanded(true);

            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();

            var appBarLayout = Activity?.FindViewById<AppBarLayout>(Resource.Id.app_bar_layout);
            var viewPager = _view.FindViewById<JalvaNex.Libraries.Droid.Support.V4.Components.Controls.FragmentViewPager>(Resource.Id.messages_view_pager);
            var coordinatorLayout = Activity?.FindViewById<Android.Support.V4.Widget.DrawerLayout>(Resource.Id.messages_drawer_layout);
            var bottom = calculateBottomPadding(appBarLayout);
            var originalBottom = coordinatorLayout.PaddingBottom;
            // From API 21 the toolbar's height is also taken off, so with a 56 pixel toolbar a
            // bottom value of 150 becomes 94; older versions use the full value.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {                
                var toolbar = Activity?.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                viewPager.SetPadding(viewPager.PaddingLeft, viewPager.PaddingTop, viewPager.PaddingRight, bottom - toolbar.Height);
                coordinatorLayout.RequestLayout();
            }
            else
            {
                viewPager.SetPadding(viewPager.PaddingLeft, viewPager.PaddingTop, viewPager.PaddingRight, bottom);
                coordinatorLayout.RequestLayout();
            }
            
        }

        /// <summary>
        /// Adds the app bar's scroll range to its current Top offset; for example, a range of 200
        /// with Top at -50 (partly collapsed) gives 150.
        /// </summary>
        private int calculateBottomPadding(AppBarLayout dependency)
        {
            return dependency.TotalScrollRange + dependency.Top;
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, PresentationContainer.InternalMessages.Context);
        }

        protected override bool OnBackPressed()
        {
            // Back is always reported as handled: with a view model it runs the back command,
            // otherwise it calls the base handler but ignores that handler's result.
            if (TypedViewModel != null)
            {
                TypedViewModel.BackCommand.Execute(null);
            }
            else
            {
                base.OnBackPressed();
            }
            return true;
        }
    }
}
