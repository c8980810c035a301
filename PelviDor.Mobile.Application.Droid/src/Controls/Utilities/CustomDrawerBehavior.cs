/*
 * Scrolling-view behavior for content under an app bar that also adjusts the bottom padding of the
 * active screen's content area. When the app bar moves, it finds the fragment on top of the
 * HostView back stack and, for three known screens, that screen's content container, then pads the
 * container by how far the app bar can still scroll. For other screens or activities it behaves
 * like the standard scrolling behavior.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using PelviDor.Mobile.Application.Droid.Views;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Utilities
{
    /// <summary>
    /// The Register name exposes the class to Java so a layout can name it as its behavior; the
    /// (Context, IAttributeSet) constructor is the one used when inflating from XML.
    /// </summary>
    [Register("PelviDor.Mobile.Application.Droid.Controls.Utilities.CustomDrawerBehavior")]
    public class CustomDrawerBehavior : AppBarLayout.ScrollingViewBehavior
    {
        private AppBarLayout appBarLayout;

        public CustomDrawerBehavior(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override bool OnDependentViewChanged(CoordinatorLayout parent, Java.Lang.Object child, View dependency)
        {
            ViewGroup contentFrame = null;
            IMvxAndroidCurrentTopActivity currentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            Android.App.Activity topActivity = currentTopActivity?.Activity;

            if (topActivity != null)
            {
                HostView hostView = topActivity as HostView;

                if (hostView != null && hostView.SupportFragmentManager.BackStackEntryCount > 0)
                {
                    // The top entry sits at the last index, and its Name is used as the fragment
                    // tag, so the lookup finds a fragment only when that name matches a tag.
                    FragmentManager.IBackStackEntry host = hostView.SupportFragmentManager.GetBackStackEntryAt(hostView.SupportFragmentManager.BackStackEntryCount - 1);
                    Android.Support.V4.App.Fragment fragment = hostView.SupportFragmentManager.FindFragmentByTag(host.Name);
                    if (fragment is MessagesView )
                    {
                        contentFrame = fragment.View.FindViewById<ViewGroup>(Resource.Id.messagesViewMainContent);
                    }

                    // Each check runs only if no container was found yet, so the first matching
                    // screen decides.
                    if (contentFrame == null && fragment is SelfAssignView) 
                    {
                        contentFrame = fragment.View.FindViewById<ViewGroup>(Resource.Id.SelfAssignContent);
                    }

                    if (contentFrame == null && fragment is ManifestDeliveriesView)
                    {
                        contentFrame = fragment.View.FindViewById<ViewGroup>(Resource.Id.manifestContent);
                    }
                }
            }
            

            if (currentTopActivity == null || contentFrame == null) {
                return base.OnDependentViewChanged(parent, child, dependency);
            }

            if (appBarLayout == null)
            {
                appBarLayout = (AppBarLayout)dependency;
            }

            bool handled = base.OnDependentViewChanged(parent, child, dependency);
            // Example: a scroll range of 168 with the bar at Top 0 gives 168; with Top at -168 it
            // gives 0.
            int bottomPadding = CalculateBottomPadding(appBarLayout);
            bool lengthChanged = (bottomPadding != ((View)child).PaddingBottom);

            // From API 21 the toolbar height is subtracted: a padding of 168 with a 56-high
            // toolbar leaves 112.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                Toolbar toolbar = parent.FindViewById<Toolbar>(Resource.Id.toolbar);
                contentFrame.SetPadding(contentFrame.PaddingLeft, contentFrame.PaddingTop, contentFrame.PaddingRight, bottomPadding - toolbar.Height);
                ((View)child).RequestLayout();
            }
            else
            {
                contentFrame.SetPadding(contentFrame.PaddingLeft, contentFrame.PaddingTop, contentFrame.PaddingRight, bottomPadding);
                ((View)child).RequestLayout();
            }

            // Reports a change when the computed padding differs from the child's own bottom
            // padding or when the base behavior reported one.
            return lengthChanged || handled;
        }

        private int CalculateBottomPadding(AppBarLayout dependency)
        {
            return dependency.TotalScrollRange + dependency.Top;
        }
    }
}
