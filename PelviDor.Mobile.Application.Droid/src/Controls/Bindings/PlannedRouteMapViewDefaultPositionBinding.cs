/*
 * Centres a PlannedRouteMapView's camera on a "latitude;longitude" string from the view model. It
 * resolves the current top activity from the MvvmCross container and takes the fragment on top of
 * the HostView's support back stack. Only when that fragment is a ConfirmRouteView does it build a
 * StopPoint from the parsed numbers and move the camera. In any other state, such as an empty back
 * stack, the value is dropped.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Android.Gms.Maps;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
using PelviDor.Mobile.Application.Droid.Controls.Views.PlannedRouteMaps;
using PelviDor.Mobile.Application.Droid.Views;
using PelviDor.Mobile.Application.Droid.Views.Maps;
using PelviDor.Mobile.Application.Droid.Views.PlanRoutes;
using PlannedRouteMapView = PelviDor.Mobile.Application.Droid.Controls.Views.PlannedRouteMaps.PlannedRouteMapView;
using PelviDor.Mobile.Application.ViewModels.PlanRoute;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.Target;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class PlannedRouteMapViewDefaultPositionBinding : MvxAndroidTargetBinding
    {
        public PlannedRouteMapViewDefaultPositionBinding(PlannedRouteMapView plannedRouteMapView) : base(plannedRouteMapView) { }

        public override Type TargetType => typeof(ObservableCollection<string>);

        protected override void SetValueImpl(object target, object value)
        {
            var plannedRouteMapView = target as PlannedRouteMapView;
            if (value is string)
            {
                // For "41.38;2.17" this gives "41.38" and "2.17"; at least two parts are needed,
                // and any after the second are ignored.
                var coordinates = value.ToString().Split(';');
                var currentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                if (currentTopActivity is HostView hostView && hostView.SupportFragmentManager.BackStackEntryCount > 0)
                {
                    // The last entry is the one added most recently; its name serves as the
                    // fragment tag.
                    FragmentManager.IBackStackEntry stackEntry = hostView.SupportFragmentManager.GetBackStackEntryAt(hostView.SupportFragmentManager.BackStackEntryCount - 1);
                    Fragment fragment = ((FragmentActivity)hostView).SupportFragmentManager.FindFragmentByTag(stackEntry.Name);
                    if (fragment is ConfirmRouteView mapsView)
                    {
                        // The StopPoint only carries coordinates for the camera move; it is built
                        // with the fragment's view model and two null arguments.
                        StopPoint stopPoint = new StopPoint((PelviDor.Mobile.Application.ViewModels.Base.PelviDorViewModel)mapsView.ViewModel, null, null) ;
                        // Invariant culture makes '.' the decimal separator whatever the device
                        // locale.
                        stopPoint.Latitud = double.Parse(coordinates[0], CultureInfo.InvariantCulture);
                        stopPoint.Longitud = double.Parse(coordinates[1], CultureInfo.InvariantCulture);
                        plannedRouteMapView.MoveCameraToSelectedPoint(stopPoint, true);

                    }
                }

            }

        }
    }
}
