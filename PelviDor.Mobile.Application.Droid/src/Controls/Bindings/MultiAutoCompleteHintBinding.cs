/*
 * One-way string binding that sets the autocomplete layout's hint through ApplyHintValue.
 */
using MvvmCross.Platforms.Android.Binding.Target;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    /// <summary>
    /// Passes a hint to the autocomplete layout; null leaves the old hint.
    /// </summary>
    public class MultiAutoCompleteHintBinding : MvxAndroidTargetBinding
    {
        public MultiAutoCompleteHintBinding(MultiAutoCompleteTextViewLayout customMultiAutoCompleteTextView) : base(customMultiAutoCompleteTextView) { }

        public override Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            var multiAutoCompleteViewLayout = target as MultiAutoCompleteTextViewLayout;

            if (multiAutoCompleteViewLayout == null) return;

            // An empty string is not null, so it is passed on, and only null keeps the earlier
            // hint. A non-string value makes the cast throw.
            if (value != null)
                multiAutoCompleteViewLayout.ApplyHintValue((string)value);
        }
    }
}
