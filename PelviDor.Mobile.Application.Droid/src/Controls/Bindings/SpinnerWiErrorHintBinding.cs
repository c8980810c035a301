/*
 * Binding that sets the hint text of a SpinnerWiError through ApplyHintValue; null values are
 * dropped, so once set, a hint stays until a new non-null text arrives.
 */
using PelviDor.Mobile.Application.Droid.Controls.Views.SpinnerWiError;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Binding;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class SpinnerWiErrorHintBinding : MvxAndroidTargetBinding
    {
        public SpinnerWiErrorHintBinding(SpinnerWiError spinnerWiError) : base(spinnerWiError)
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

            // Skipping null keeps an earlier hint in place rather than clearing it.
            if (value != null)
            {
                TargetView.ApplyHintValue((string)value);
            }
        }
    }
}
