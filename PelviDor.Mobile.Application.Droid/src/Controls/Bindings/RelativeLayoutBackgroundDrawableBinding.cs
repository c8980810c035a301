/*
 * Sets a RelativeLayout's background from a drawable resource id bound from the view model.
 */
using System;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class RelativeLayoutBackgroundDrawableBinding: MvxAndroidTargetBinding
	{
        public RelativeLayoutBackgroundDrawableBinding(RelativeLayout relativeLayout) : base(relativeLayout)
        {
        }

        public override Type TargetType => typeof(int);

        protected override void SetValueImpl(object target, object value)
        {
            var relativeLayout = target as RelativeLayout;
            // Only positive ids are applied, so 0 leaves the current background in place.
            if((int)value > 0){
                relativeLayout.SetBackgroundResource((int)value);
            }
        }
    }
}
