/*
 * Two-way binding for the selected item of a SpinnerWiError. View-model values go into the spinner
 * through SetSelectedValue, while the spinner's OnSelectValue event is fed back to the view model
 * through FireValueChanged. MvvmCross calls SubscribeToEvents after creating the binding, and
 * Dispose removes the handler so the spinner no longer refers to this binding.
 */
using PelviDor.Mobile.Application.Droid.Controls.Views.SpinnerWiError;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class SpinnerWiErrorSelectedItemBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Kept so the same instance that was subscribed can be unsubscribed in Dispose.
        /// </summary>
        private SpinnerWiError _spinnerWiError;

        public SpinnerWiErrorSelectedItemBinding(SpinnerWiError spinnerWiError) : base(spinnerWiError)
        {
            _spinnerWiError = spinnerWiError;
        }

        public override Type TargetType
        {
            get { return typeof(object); }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.TwoWay; }
        }

        protected override void SetValueImpl(object target, object value)
        {
            var spinnerWiError = target as SpinnerWiError;
            if (spinnerWiError == null) return;

            // A null selection is not pushed, leaving the spinner's current choice as it is.
            if (value != null)
            {
                spinnerWiError.SetSelectedValue(value);
            }
        }

        public override void SubscribeToEvents()
        {
            if (_spinnerWiError != null)
            {
                _spinnerWiError.OnSelectValue += SpinnerWiError_OnSelectValue;
            }
        }

        private void SpinnerWiError_OnSelectValue(object sender, object val)
        {
            FireValueChanged(val);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _spinnerWiError != null)
            {
                _spinnerWiError.OnSelectValue -= SpinnerWiError_OnSelectValue;
            }

            base.Dispose(isDisposing);
        }
    }
}
