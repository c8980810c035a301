/*
 * Relays the selected point between a BindableMapView and its view model. Values from the view
 * model mark a point on the map through SetSelectedMark, and the map's OnSelectMark event is
 * reported back through FireValueChanged.
 */
using System;
using Android.Gms.Maps;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using PelviDor.Mobile.Application.ViewModels.Maps;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    /// <summary>
    /// Links the selected map point to the view model; it is OneWay by default, so a layout binds
    /// it TwoWay for taps on marks to be pushed back through OnSelectMark.
    /// </summary>
    public class BindableMapViewSelectedItemBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Kept so the OnSelectMark handler can be added in SubscribeToEvents and removed again in
        /// Dispose.
        /// </summary>
        private BindableMapView _bindableMapView;
        public BindableMapViewSelectedItemBinding(BindableMapView bindableMapView) : base(bindableMapView)
        {
            _bindableMapView = bindableMapView;
        }

        public override Type TargetType => typeof(Point);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            var bindableMapView = target as BindableMapView;
            if (bindableMapView == null)
            {
                return;
            }

            // A null selection is ignored, so clearing the value in the view model leaves the
            // current mark on the map.
            if (value != null)
            {
                bindableMapView.SetSelectedMark((Point)value);
            }
        }

        /// <summary>
        /// MvvmCross calls this once the binding is set up; from then on, each mark the map reports
        /// is passed on as the new value.
        /// </summary>
        public override void SubscribeToEvents()
        {
            if (_bindableMapView != null)
            {
                _bindableMapView.OnSelectMark += BindableMapView_OnSelectMark;
            }
        }

        void BindableMapView_OnSelectMark(object sender, Point point)
        {
            FireValueChanged(point);
        }

        /// <summary>
        /// Unhooks the handler added in SubscribeToEvents, so the map's event no longer holds this
        /// binding after disposal.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _bindableMapView != null)
            {
                _bindableMapView.OnSelectMark -= BindableMapView_OnSelectMark;
            }

            base.Dispose(isDisposing);
        }
    }
}
