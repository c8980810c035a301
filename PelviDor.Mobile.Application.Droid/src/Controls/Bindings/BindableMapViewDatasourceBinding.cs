/*
 * Feeds a view-model collection of map points to a BindableMapView, which draws them through
 * FillUpMap; values of any other type leave the map unchanged.
 */
using Android.Gms.Maps;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using PelviDor.Mobile.Application.ViewModels.Maps;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class BindableMapViewDatasourceBinding : MvxAndroidTargetBinding
    {


        public BindableMapViewDatasourceBinding(BindableMapView bindableMapView) : base(bindableMapView) { }

        public override Type TargetType => typeof(ObservableCollection<object>);

        protected override void SetValueImpl(object target, object value)
        {
            var bindableMapView = target as BindableMapView;

            if (value is ObservableCollection<Point>)
            {
                // A new List copies the items, so later changes to the observable collection are
                // not in the list the map was filled from.
                bindableMapView.FillUpMap(new List<Point>(value as ObservableCollection<Point>));
            }
        }

    }
}
