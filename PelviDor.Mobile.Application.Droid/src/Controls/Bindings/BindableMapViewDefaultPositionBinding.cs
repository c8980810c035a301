/*
 * Moves a BindableMapView's camera to a position given as a "latitude;longitude" string. It
 * resolves the current top activity from the MvvmCross container and takes the fragment on top of
 * the HostView's support back stack. Only when that fragment is a MapsView does it build a Point
 * with that fragment's view model and pass it to MoveCameraToSelectedPoint.
 */
using Android.Gms.Maps;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using PelviDor.Mobile.Application.Droid.Views;
using PelviDor.Mobile.Application.Droid.Views.Maps;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.Target;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Android.Support.V4.App;
using Android.OS;
using Android.Util;
using Android.Gms.Maps.Model;
using PelviDor.Mobile.Application.ViewModels.Maps;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    using ViewModels = PelviDor.Mobile.Application.ViewModels;
    public class BindableMapViewDefaultPositionBinding : MvxAndroidTargetBinding
    {


        public BindableMapViewDefaultPositionBinding(BindableMapView bindableMapView) : base(bindableMapView) { }

        public override Type TargetType => typeof(ObservableCollection<string>);

        protected override void SetValueImpl(object target, object value)
        {
            var bindableMapView = target as BindableMapView;
            if (value is string)
            {
                // For "40.4;-3.7" the parts are "40.4" and "-3.7"; at least two parts are needed,
                // and any after the second are ignored.
                var coordinates = value.ToString().Split(';');
                var currentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                if (currentTopActivity is HostView hostView && hostView.SupportFragmentManager.BackStackEntryCount > 0)
                {
                    // The newest back-stack entry's name is used as the tag to find the fragment
                    // now shown.
                    FragmentManager.IBackStackEntry stackEntry = hostView.SupportFragmentManager.GetBackStackEntryAt(hostView.SupportFragmentManager.BackStackEntryCount - 1);
                    Fragment fragment = ((FragmentActivity)hostView).SupportFragmentManager.FindFragmentByTag(stackEntry.Name);
                    if (fragment is MapsView mapsView)
                    {
                        Point point = new Point((ViewModels.Base.PelviDorViewModel)mapsView.ViewModel, null);
                        // Invariant culture keeps '.' as the decimal separator on any device
                        // locale, so "40.4" parses to 40.4 everywhere.
                        point.Latitud = double.Parse(coordinates[0], CultureInfo.InvariantCulture);
                        point.Longitud = double.Parse(coordinates[1], CultureInfo.InvariantCulture);
                        bindableMapView.MoveCameraToSelectedPoint(point, true);

                    }
                }
                
            }
            
        }
    }

}
