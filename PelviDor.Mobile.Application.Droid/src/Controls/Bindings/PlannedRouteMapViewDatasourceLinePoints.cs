/*
 * Passes a view-model collection of WayPoint to a PlannedRouteMapView's SetLine as a list copy.
 */
using System;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using PelviDor.Mobile.Application.Droid.Controls.Views.PlannedRouteMaps;
using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class PlannedRouteMapViewDatasourceLinePoints : MvxAndroidTargetBinding
    {


        public PlannedRouteMapViewDatasourceLinePoints(PlannedRouteMapView plannedRouteMapView) : base(plannedRouteMapView) { }

        public override Type TargetType => typeof(ObservableCollection<object>);

        protected override void SetValueImpl(object target, object value)
        {
            var bindablePlannedRouteMapView = target as PlannedRouteMapView;
            // Null or collections of other element types skip the call, so the map keeps whatever
            // SetLine last received.
            if (value is ObservableCollection<WayPoint>)
            {
                // The new List copies the items, so later changes to the observable collection are
                // not in it.
                bindablePlannedRouteMapView.SetLine(new List<WayPoint>(value as ObservableCollection<WayPoint>));
            }
        }

    }
}
