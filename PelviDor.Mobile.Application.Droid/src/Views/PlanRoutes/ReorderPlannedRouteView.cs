/*
 * Fragment screen for reordering a planned route, holding a map view and a busy dialog.
 * OnCreateView finds the map, hands it the saved state and builds the dialog. The fragment's
 * resume, pause, low-memory and destroy calls are passed on to the map. Changes to
 * PlanRouteBusyMessage show or hide the dialog, and its Cancel button asks the view model to stop
 * planning. The dialog lives from OnCreateView to OnDestroyView, while the map is destroyed later,
 * in OnDestroy.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
using PelviDor.Mobile.Application.Droid.Controls.Views.PlannedRouteMaps;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;
using System.ComponentModel;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;

namespace PelviDor.Mobile.Application.Droid.Views.PlanRoutes
{
    /// <summary>
    /// Shown in the host's content frame and added to the back stack, popped with the inclusive
    /// flag.
    /// </summary>
    [MvxFragmentPresentationAttribute(typeof(HostViewModel), Resource.Id.content_frame, addToBackStack: true,
        popBackStackImmediateFlag: MvxPopBackStack.Inclusive)]
    [Register("pelvidor.mobile.application.droid.views.planroutes.ReorderPlannedRouteView")]
    public class ReorderPlannedRouteView : PelviDorHostedFragmentView<ReorderPlannedRouteViewModel>
    {
        /// <summary>
        /// Same busy dialog and cancel behaviour as the plan route screen, driven by
        /// PlanRouteBusyMessage.
        /// </summary>
        private Dialog _planRouteBusyIndicator;
        /// <summary>
        /// Read-only access to the dialog field, which is null before OnCreateView and after
        /// OnDestroyView.
        /// </summary>
        protected Dialog PlanRouteBusyIndicator { get { return _planRouteBusyIndicator; } }

        /// <summary>
        /// Null when the layout has no mapDirections view, which is why every forwarded call uses
        /// the null-conditional operator.
        /// </summary>
        private Controls.Views.PlannedRouteMaps.PlannedRouteMapView _mapView;

        /// <summary>
        /// The dialog is not cancellable, so back and outside touches leave it open; its only
        /// button is Cancel, wired to ButtonCancelDialogClick.
        /// </summary>
        public Dialog CreateProgressDialog()
        {
            LayoutInflater inflater = LayoutInflater.From(this.Activity);
            View view = inflater.Inflate(Resource.Layout.progress_dialog, null);
            ProgressBar pb = view.FindViewById<ProgressBar>(Resource.Id.progress);
            pb.SetBackgroundColor(Color.Transparent);

            AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
            builder.SetTitle("");
            builder.SetView(view);
            builder.SetCancelable(false);
            builder.SetNegativeButton(TextSource.GetText("Label_Button_Cancel"), ButtonCancelDialogClick);

            // The progress text is set only when the layout contains that view.
            TextView backsView = view.FindViewById<TextView>(Resource.Id.progress_text);
            if (backsView != null)
            {
                backsView.Text = TextSource.GetText("Label_Message_RequestingPlanning");
            }

            return builder.Create();
        }

        /// <summary>
        /// Resolved from the IoC container on each access rather than cached.
        /// </summary>
        public ITextLanguageBinder TextSource
        {
            get
            {
                return Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View rootView = base.OnCreateView(inflater, container, savedInstanceState);
            // The map view is a plain view, not a map fragment, so each fragment lifecycle call
            // below must be forwarded to it by hand. Leaving one out can keep the map from drawing
            // or leak its resources.
            _mapView = rootView.FindViewById<Controls.Views.PlannedRouteMaps.PlannedRouteMapView>(Resource.Id.mapDirections);
            // The saved state is passed on so the map can restore itself after the fragment is
            // recreated.
            _mapView?.OnCreate(savedInstanceState);

            // Built at most once per created view, because OnDestroyView clears the field.
            if (_planRouteBusyIndicator == null)
            {
                _planRouteBusyIndicator = CreateProgressDialog();
            }


            return rootView;
        }

        public override void OnResume()
        {
            base.OnResume();
            _mapView?.OnResume();
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            _mapView?.OnLowMemory();
        }

        public override void OnPause()
        {
            base.OnPause();
            _mapView?.OnPause();
        }

        public override void OnDestroyView()
        {
            // Dismissed before the base call so its window does not outlive the view. Clearing the
            // field makes the next OnCreateView build a new dialog.
            _planRouteBusyIndicator?.Dismiss();
            _planRouteBusyIndicator = null;
            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _mapView?.OnDestroy();
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == nameof(TypedViewModel.PlanRouteBusyMessage))
            {
                // Showing or hiding a dialog while the activity is finishing can fail, so the
                // change is ignored then.
                if (!this.Activity.IsFinishing)
                {
                    // Only a non-empty message shows the dialog; an empty string hides it.
                    if (PlanRouteBusyIndicator != null && TypedViewModel.PlanRouteBusyMessage != string.Empty)
                        PlanRouteBusyIndicator.Show();
                    else
                        PlanRouteBusyIndicator?.Hide();
                }
            }
        }

        /// <summary>
        /// Asks the view model to stop the planning run. The AlertDialog button also closes the
        /// dialog itself.
        /// </summary>
        private void ButtonCancelDialogClick(object sender, EventArgs e)
        {
            TypedViewModel.CancelPlanRouteExecution();
        }
    }
}
