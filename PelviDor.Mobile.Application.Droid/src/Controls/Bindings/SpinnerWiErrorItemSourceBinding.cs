/*
 * Binding that supplies a SpinnerWiError with its list of choices via ApplyItemSource, accepting
 * any IEnumerable. Null sources are ignored, so the spinner keeps its previous items when the view
 * model clears the collection property.
 */
using PelviDor.Mobile.Application.Droid.Controls.Views.SpinnerWiError;
using MvvmCross.Platforms.Android.Binding.Target;
using System;
using System.Collections;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class SpinnerWiErrorItemSourceBinding : MvxAndroidTargetBinding
    {
        public SpinnerWiErrorItemSourceBinding(SpinnerWiError spinnerWiError) : base(spinnerWiError)
        { }

        public override Type TargetType
        {
            get
            {
                return typeof(IEnumerable);
            }
        }

        protected override void SetValueImpl(object target, object value)
        {
            SpinnerWiError TargetView = target as SpinnerWiError;
            if( TargetView == null) return;

            if (value != null)
            {
                // The as-cast turns a non-null value that is not enumerable into null before it
                // reaches ApplyItemSource.
                TargetView.ApplyItemSource(value as IEnumerable);
            }
        }
    }
}
