/*
 * Pushes an integer maximum length from the view model onto a MultiAutoCompleteTextViewLayout. The
 * binding never raises value changes, so data flows only from the source to the view.
 */
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Target;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class MultiAutoCompleteMaxLengthBinding : MvxAndroidTargetBinding
    {
        public MultiAutoCompleteMaxLengthBinding(MultiAutoCompleteTextViewLayout customMultiAutoCompleteTextView) : base(customMultiAutoCompleteTextView) { }

        public override Type TargetType => typeof(int);

        protected override void SetValueImpl(object target, object value)
        {
            // Zero or negative lengths are ignored and the view keeps its current limit. For
            // example, 0 changes nothing, while 40 calls ApplyMaxLengthValue(40).
            if ((int)value <= 0) return;
            var multiAutoCompleteViewLayout = target as MultiAutoCompleteTextViewLayout;

            // A target that is not a MultiAutoCompleteTextViewLayout is left alone.
            if (multiAutoCompleteViewLayout == null) return;

            if (value != null)
                multiAutoCompleteViewLayout.ApplyMaxLengthValue((int)value);
        }
    }
}
