/*
 * One-way MvvmCross binding that carries a bool from the view model into a
 * MultiAutoCompleteTextViewLayout through SetValueImpl. It hooks no view events, so the view never
 * reports a value back.
 */
using MvvmCross.Platforms.Android.Binding.Target;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    /// <summary>
    /// Passes the flag for the click behaviour named by ApplyClickChangeAlltextValue; null leaves
    /// the current state.
    /// </summary>
    public class MultiAutoCompleteClickChangeAllTextBinding : MvxAndroidTargetBinding
    {
        private MultiAutoCompleteTextViewLayout _customMultiAutoCompleteTextView;
        private BindableMultiAutoCompleteTextView _bindableMultiAutoCompleteTextView;

        public MultiAutoCompleteClickChangeAllTextBinding(MultiAutoCompleteTextViewLayout customMultiAutoCompleteTextView) : base(customMultiAutoCompleteTextView)
        {
            _customMultiAutoCompleteTextView = customMultiAutoCompleteTextView;
        }

        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            var multiAutoCompleteViewLayout = target as MultiAutoCompleteTextViewLayout;

            // A null target, or a target of any other type, ends the call without error or change.
            if (multiAutoCompleteViewLayout == null) return;

            // The unboxing cast needs an actual bool, so a boxed value of any other type throws
            // InvalidCastException.
            if (value != null)
                multiAutoCompleteViewLayout.ApplyClickChangeAlltextValue((bool)value);
        }
    }
}
