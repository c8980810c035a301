/*
 * Sets the hint text of a BindablePlaceAutocompleteFragment from a bound string through SetHint.
 */
using System;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class BindablePlaceAutoCompleteFragmentLayoutHintBinding : MvxAndroidTargetBinding
    {


        public BindablePlaceAutoCompleteFragmentLayoutHintBinding(BindablePlaceAutocompleteFragment bindablePlaceAutocompleteFragmentLayout) : base(bindablePlaceAutocompleteFragmentLayout) { }


        public override Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            var bindablePlaceAutocompleteFragment = target as BindablePlaceAutocompleteFragment;
            // Both operands of & are evaluated. The hint is set only when the value is a string
            // and the target is the expected fragment, so null or non-string values change
            // nothing.
            if (value is string & bindablePlaceAutocompleteFragment != null)
            {
                bindablePlaceAutocompleteFragment.SetHint(value as string);
            }
        }

    }
}
