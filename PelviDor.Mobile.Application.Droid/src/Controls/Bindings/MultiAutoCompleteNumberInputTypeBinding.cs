/*
 * Passes a bound boolean to a MultiAutoCompleteTextViewLayout's ApplyNumberInputType.
 */
using PelviDor.Mobile.Application.Droid.Controls.Views;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class MultiAutoCompleteNumberInputTypeBinding : MvxAndroidTargetBinding
    {


        public MultiAutoCompleteNumberInputTypeBinding(MultiAutoCompleteTextViewLayout customMultiAutoCompleteTextView) : base(customMultiAutoCompleteTextView) { }


        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            // Any other target type leaves the call without effect.
            var customMultiAutoCompleteTextView = target as MultiAutoCompleteTextViewLayout;
            if (customMultiAutoCompleteTextView == null)
            {
                return;
            }

            // Unboxing needs a boxed bool; a null value makes this cast throw rather than fall
            // back to false.
            customMultiAutoCompleteTextView.ApplyNumberInputType((bool)value);
        }

    }
}
