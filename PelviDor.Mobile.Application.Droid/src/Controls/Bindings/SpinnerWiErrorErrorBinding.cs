/*
 * Binding that hands an error text from the view model to a SpinnerWiError through ApplyError.
 * Unlike the hint and item-source bindings, null is not filtered out here, so a null message
 * reaches ApplyError as well.
 */
using PelviDor.Mobile.Application.Droid.Controls.Views.SpinnerWiError;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class SpinnerWiErrorErrorBinding : MvxAndroidTargetBinding
    {
        public SpinnerWiErrorErrorBinding(SpinnerWiError spinnerWiError) : base(spinnerWiError)
        { }

        public override Type TargetType
        {
            get
            {
                return typeof(string);
            }
        }

        protected override void SetValueImpl(object target, object value)
        {
            SpinnerWiError TargetView = target as SpinnerWiError;
            if( TargetView == null) return;

            // Casting a null object to string yields null rather than throwing.
            TargetView.ApplyError((string)value);
        }
    }
}
