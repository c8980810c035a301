/*
 * Bool binding for MultiAutoCompleteTextViewLayout with the same shape as the other flag bindings:
 * SetValueImpl checks the target type, skips null and passes the unboxed flag on. Nothing flows
 * back from the view.
 */
using MvvmCross.Platforms.Android.Binding.Target;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    /// <summary>
    /// Switches text editing of the autocomplete field on or off; a null value leaves the current
    /// state as it is.
    /// </summary>
    public class MultiAutoCompleteDisableEditTextBinding : MvxAndroidTargetBinding
    {
        private MultiAutoCompleteTextViewLayout _customMultiAutoCompleteTextView;
        private BindableMultiAutoCompleteTextView _bindableMultiAutoCompleteTextView;

        public MultiAutoCompleteDisableEditTextBinding(MultiAutoCompleteTextViewLayout customMultiAutoCompleteTextView) : base(customMultiAutoCompleteTextView)
        {
            _customMultiAutoCompleteTextView = customMultiAutoCompleteTextView;
        }

        public override Type TargetType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            var multiAutoCompleteViewLayout = target as MultiAutoCompleteTextViewLayout;

            // A target that is not a MultiAutoCompleteTextViewLayout, including null, ends the
            // call without changing anything.
            if (multiAutoCompleteViewLayout == null) return;

            // The unboxing cast throws if the view model sends anything but a bool.
            if (value != null)
                multiAutoCompleteViewLayout.ApplyDisableEditText((bool)value);
        }
    }
}
