/*
 * Hosts the service selection step of route planning and opens a group-type picker dialog when the
 * view model asks for one. SubscribeMessageEvents adds a handler for
 * NotificationShowServicesGouptypesMessage under the DEFAULT key. On each message the handler
 * builds a new SelectServicesServiceGoupTypesFragment on the Activity, gives it this view's typed
 * view model and shows it.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.Droid.Views.Main;
using PelviDor.Mobile.Application.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid.Views.PlanRoutes
{
    /// <summary>
    /// Service selection step of route planning, placed in the host panel.
    /// </summary>
    [MvxFragmentPresentation(
    typeof(HostViewModel),
    Resource.Id.HostPanelContent,
    true)]
    [Register("pelvidor.mobile.application.droid.views.planroutes.PlanRouteSelectServicesView")]
    public class PlanRouteSelectServicesView : PelviDorHostedFragmentView<PlanRouteSelectServicesViewModel>
    {
        #region Attributes
        /// <summary>
        /// Holds the picker shown most recently; each message replaces it with a new instance.
        /// </summary>
        private SelectServicesServiceGoupTypesFragment _selectServicesServiceGoupTypesFragment;

        #endregion Attributes

        protected override void SubscribeMessageEvents()
        {
            // The base subscriptions are kept before this screen adds its own.
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationShowServicesGouptypesMessage>(OnNotificationShowServicesGouptypesMessage, "DEFAULT");
        }

        /// <summary>
        /// Opens a new group-type picker dialog sharing this screen's view model, on the support
        /// fragment manager with tag GroupTypes.
        /// </summary>
        Task OnNotificationShowServicesGouptypesMessage(NotificationShowServicesGouptypesMessage msg)
        {
            _selectServicesServiceGoupTypesFragment = new SelectServicesServiceGoupTypesFragment(Activity);
            _selectServicesServiceGoupTypesFragment.ViewModel = TypedViewModel;
            _selectServicesServiceGoupTypesFragment.Show(Activity.SupportFragmentManager, "GroupTypes");
            // The handler's work is synchronous, so an already completed task meets the
            // Task-returning signature the subscription expects.
            return Task.FromResult(true);
        }
    }
}
