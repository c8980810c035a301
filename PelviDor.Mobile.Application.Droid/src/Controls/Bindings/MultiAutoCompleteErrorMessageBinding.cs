/*
 * String binding that forwards every value, null included, from the view model to the layout's
 * ApplyErrorMessage. Nothing is sent back from the view.
 */
using MvvmCross.Platforms.Android.Binding.Target;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    /// <summary>
    /// Passes an error message to the autocomplete layout; null is passed on unchanged, unlike the
    /// other bindings here.
    /// </summary>
    public class MultiAutoCompleteErrorMessageBinding : MvxAndroidTargetBinding
    {
        private MultiAutoCompleteTextViewLayout _customMultiAutoCompleteTextView;
        private BindableMultiAutoCompleteTextView _bindableMultiAutoCompleteTextView;

        public MultiAutoCompleteErrorMessageBinding(MultiAutoCompleteTextViewLayout customMultiAutoCompleteTextView) : base(customMultiAutoCompleteTextView)
        {
            _customMultiAutoCompleteTextView = customMultiAutoCompleteTextView;
        }

        public override Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            var multiAutoCompleteViewLayout = target as MultiAutoCompleteTextViewLayout;

            // A null target or a target of another type ends the call with nothing applied.
            if (multiAutoCompleteViewLayout == null) return;

            // With no null test, a null value is handed to ApplyErrorMessage as it is. A boxed
            // value that is not a string makes the cast throw.
            multiAutoCompleteViewLayout.ApplyErrorMessage((string)value);
        }
    }
}
