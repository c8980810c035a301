/*
 * Shows the extra-route provider screen as a fragment hosted by the host view model and sets its
 * window to pan for the soft keyboard when the fragment is created.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalvaNex.Core.Models;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Routes;
using PelviDor.Mobile.Application.Core.ViewModels;
using PelviDor.Mobile.Application.Core.ViewModels.Routes.ExtraRoutes;
using PelviDor.Mobile.Application.Droid.Controls.Utilities;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.Droid.Controls;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Plugins.Date.Interfaces;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace PelviDor.Mobile.Application.Droid.Views.Routes.ExtraRoutes
{
    /// <summary>
    /// The Register name is the Java class name Android uses for this type; the presentation
    /// attribute puts the fragment in the host's content frame and adds it to the back stack, so
    /// Back returns to the previous screen.
    /// </summary>
    [Register("pelvidor.mobile.application.droid.views.routes.extraroutes.ExtraRouteProviderView")]
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.contentFrame, addToBackStack: true)]
    public class ExtraRouteProviderView : PelviDorHostedFragmentView<ExtraRouteProviderViewModel>
    {
        /// <summary>
        /// The soft input mode is set on the hosting activity's window, so it applies to the whole
        /// window while this fragment is shown.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Pans the window instead of resizing it, so the soft keyboard does not shrink the
            // layout of this screen.
            Activity.Window.SetSoftInputMode(SoftInput.AdjustPan);
        }
    }
}
