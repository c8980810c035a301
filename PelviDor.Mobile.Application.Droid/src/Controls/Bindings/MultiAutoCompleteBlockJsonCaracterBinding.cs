/*
 * Passes a boolean from the view model to a MultiAutoCompleteTextViewLayout's
 * ApplyBlockJsonCaracter.
 */
using PelviDor.Mobile.Application.Droid.Controls.Views;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class MultiAutoCompleteBlockJsonCaracterBinding : MvxAndroidTargetBinding
    {


        public MultiAutoCompleteBlockJsonCaracterBinding(MultiAutoCompleteTextViewLayout customMultiAutoCompleteTextView) : base(customMultiAutoCompleteTextView) { }


        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            var customMultiAutoCompleteTextView = target as MultiAutoCompleteTextViewLayout;
            if (customMultiAutoCompleteTextView == null)
            {
                return;
            }

            // The value is unboxed straight to bool, so it must be a boxed bool. A null value
            // throws NullReferenceException, and a value of another type throws
            // InvalidCastException.
            customMultiAutoCompleteTextView.ApplyBlockJsonCaracter((bool)value);
        }

    }
}
