/*
 * Reports whether the inner text field of a MultiAutoCompleteTextViewLayout has focus.
 * SubscribeToEvents finds that field by its "AutoComplete" tag and hooks its FocusChange event,
 * whose HasFocus flag is sent to the view model. Dispose removes that handler. Since the mode is
 * OneWayToSource, values from the view model are ignored.
 */
using Android.Views;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class MultiAutoCompleteHasFocusBinding : MvxAndroidTargetBinding
    {
        private MultiAutoCompleteTextViewLayout _customMultiAutoCompleteTextView;

        /// <summary>
        /// Set only in SubscribeToEvents; it stays null if no tagged child is found.
        /// </summary>
        private BindableMultiAutoCompleteTextView _bindableMultiAutoCompleteTextView;


        public MultiAutoCompleteHasFocusBinding(MultiAutoCompleteTextViewLayout customMultiAutoCompleteTextView) : base(customMultiAutoCompleteTextView) {
            _customMultiAutoCompleteTextView = customMultiAutoCompleteTextView;
        }


        public override Type TargetType => typeof(bool);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWayToSource;

        protected override void SetValueImpl(object target, object value)
        {
        }
        public override void SubscribeToEvents()
        {
            if (_customMultiAutoCompleteTextView == null)
            {
                return;
            }

            // The cast expects the tagged child to be a BindableMultiAutoCompleteTextView; with no
            // tagged view the field stays null and no handler is added.
            _bindableMultiAutoCompleteTextView = (BindableMultiAutoCompleteTextView)_customMultiAutoCompleteTextView.FindViewWithTag("AutoComplete");
            if (_bindableMultiAutoCompleteTextView != null)
            {
                _bindableMultiAutoCompleteTextView.FocusChange += _bindableMultiAutoCompleteTextView_FocusChange;
            }
        }

        void _bindableMultiAutoCompleteTextView_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            FireValueChanged(e.HasFocus);
        }
        /// <summary>
        /// Only unhooks when SubscribeToEvents found the inner field.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _bindableMultiAutoCompleteTextView != null)
            {
                _bindableMultiAutoCompleteTextView.FocusChange -= _bindableMultiAutoCompleteTextView_FocusChange;
            }

            base.Dispose(isDisposing);
        }
    }
}
