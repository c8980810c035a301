/*
 * Feeds the view model's stop points to a PlannedRouteMapView: an ObservableCollection of
 * StopPoint is copied into a list and passed to FillUpMap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using PelviDor.Mobile.Application.Droid.Controls.Views.PlannedRouteMaps;
using PelviDor.Mobile.Application.ViewModels.PlanRoute;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class PlannedRouteMapViewDatasourceBinding : MvxAndroidTargetBinding
    {
        

        public PlannedRouteMapViewDatasourceBinding(PlannedRouteMapView plannedRouteMapView) : base(plannedRouteMapView) { }

        public override Type TargetType => typeof(ObservableCollection<object>);

        protected override void SetValueImpl(object target, object value)
        {
            var bindablePlannedRouteMapView = target as PlannedRouteMapView;

            // Only an ObservableCollection of StopPoint, or a subclass of it, passes this test;
            // null or other collections leave the map unchanged.
            if (value is ObservableCollection<StopPoint>)
            {
                // The list is a copy, so items added to the observable collection later are not in
                // it.
                bindablePlannedRouteMapView.FillUpMap(new List<StopPoint>(value as ObservableCollection<StopPoint>));
            }
        }

    }
}
