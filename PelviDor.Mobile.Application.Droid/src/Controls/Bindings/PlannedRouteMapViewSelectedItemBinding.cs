/*
 * Connects the selected StopPoint of a PlannedRouteMapView with the view model. Incoming values
 * mark the stop through SetSelectedMark, and the map's OnSelectMark event is forwarded with
 * FireValueChanged.
 */
using System;
using PelviDor.Mobile.Application.Droid.Controls.Views.PlannedRouteMaps;
using PelviDor.Mobile.Application.ViewModels.PlanRoute;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    /// <summary>
    /// Links the selected stop on the planned-route map to the view model; it is TwoWay by default,
    /// so selections on the map are raised through OnSelectMark.
    /// </summary>
    public class PlannedRouteMapViewSelectedItemBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Kept so the OnSelectMark handler can be added in SubscribeToEvents and removed again in
        /// Dispose.
        /// </summary>
        private PlannedRouteMapView _bindableMapView;
        public PlannedRouteMapViewSelectedItemBinding(PlannedRouteMapView plannedRouteMapView) : base(plannedRouteMapView)
        {
            _bindableMapView = plannedRouteMapView;
        }

        public override Type TargetType => typeof(StopPoint);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            var bindableMapView = target as PlannedRouteMapView;
            if (bindableMapView == null)
            {
                return;
            }

            // Null is ignored, so clearing the selection in the view model leaves the mark on the
            // map.
            if (value != null)
            {
                bindableMapView.SetSelectedMark((StopPoint)value);
            }
        }

        public override void SubscribeToEvents()
        {
            if (_bindableMapView != null)
            {
                // Subscribing happens after MvvmCross has set the binding up; the null check
                // covers a binding built without a map.
                _bindableMapView.OnSelectMark += BindableMapView_OnSelectMark;
            }
        }

        void BindableMapView_OnSelectMark(object sender, StopPoint point)
        {
            FireValueChanged(point);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _bindableMapView != null)
            {
                // Removing the handler stops the map's event from holding this binding after
                // disposal.
                _bindableMapView.OnSelectMark -= BindableMapView_OnSelectMark;
            }

            base.Dispose(isDisposing);
        }
    }
}
