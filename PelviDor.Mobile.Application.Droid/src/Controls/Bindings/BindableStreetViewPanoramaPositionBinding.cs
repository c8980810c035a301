/*
 * Shows a position in a BindableStreetViewPanoramaView by passing the bound value, as text, to
 * ShowPosition.
 */
using System;
using Android.Gms.Maps;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
	public class BindableStreetViewPanoramaPositionBinding: MvxAndroidTargetBinding
	{
		

		public BindableStreetViewPanoramaPositionBinding(BindableStreetViewPanoramaView bindableStreetViewPanoramaView) : base(bindableStreetViewPanoramaView) { }

		public override Type TargetType => typeof(string);

		protected override void SetValueImpl(object target, object value)
		{
			var bindableStreetViewPanoramaView = target as BindableStreetViewPanoramaView;
            // Null values and values whose text is empty are skipped, so the panorama keeps its
            // last position.
            if (!string.IsNullOrEmpty(value?.ToString()))
            {
                bindableStreetViewPanoramaView.ShowPosition(value.ToString());
            }

		}
    }
}
