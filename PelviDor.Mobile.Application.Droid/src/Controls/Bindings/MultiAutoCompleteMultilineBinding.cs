/*
 * Passes a bound boolean to a MultiAutoCompleteTextViewLayout's ApplyMultiline.
 */
using PelviDor.Mobile.Application.Droid.Controls.Views;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class MultiAutoCompleteMultilineBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Holds the control given to the constructor; SetValueImpl works on the target argument
        /// instead.
        /// </summary>
        private MultiAutoCompleteTextViewLayout _customMultiAutoCompleteTextView;
        private BindableMultiAutoCompleteTextView _bindableMultiAutoCompleteTextView;

        public MultiAutoCompleteMultilineBinding(MultiAutoCompleteTextViewLayout customMultiAutoCompleteTextView) : base(customMultiAutoCompleteTextView) {
            _customMultiAutoCompleteTextView = customMultiAutoCompleteTextView;
        }

        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            // A target that isn't a MultiAutoCompleteTextViewLayout makes the call a no-op.
            var customMultiAutoCompleteTextView = target as MultiAutoCompleteTextViewLayout;
            if (customMultiAutoCompleteTextView == null)
            {
                return;
            }

            // The value must be a boxed bool; null or another type makes the unboxing cast throw.
            customMultiAutoCompleteTextView.ApplyMultiline((bool)value);
        }

    }
}
