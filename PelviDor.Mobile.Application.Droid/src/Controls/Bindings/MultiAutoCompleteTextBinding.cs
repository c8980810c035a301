/*
 * Two-way binding between a string property and the text of a MultiAutoCompleteTextViewLayout.
 * Values from the view model are applied through ApplyTextValue on the layout. In the other
 * direction, SubscribeToEvents finds the inner BindableMultiAutoCompleteTextView tagged
 * "AutoComplete" and reports each text change with FireValueChanged. The inner view is kept in a
 * field so that Dispose can unhook the same handler it hooked.
 */
using Android.Text;
using Android.Widget;
using Java.Lang;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Target;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class MultiAutoCompleteTextBinding : MvxAndroidTargetBinding
    {
        private MultiAutoCompleteTextViewLayout _customMultiAutoCompleteTextView;
        private BindableMultiAutoCompleteTextView _bindableMultiAutoCompleteTextView;

        public MultiAutoCompleteTextBinding(MultiAutoCompleteTextViewLayout customMultiAutoCompleteTextView) : base(customMultiAutoCompleteTextView)
        {
            _customMultiAutoCompleteTextView = customMultiAutoCompleteTextView;
        }

        public override Type TargetType => typeof(string);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            var multiAutoCompleteViewLayout = target as MultiAutoCompleteTextViewLayout;

            if (multiAutoCompleteViewLayout == null) return;

            // A null source value leaves the current text as it is rather than clearing it.
            if (value != null)
                multiAutoCompleteViewLayout.ApplyTextValue((string)value);
        }

        public override void SubscribeToEvents()
        {
            if (_customMultiAutoCompleteTextView == null) return;

            // The lookup needs a child view carrying exactly this tag. If none is found, no
            // handler is attached and edits in the view never reach the source.
            _bindableMultiAutoCompleteTextView = (BindableMultiAutoCompleteTextView)_customMultiAutoCompleteTextView.FindViewWithTag("AutoComplete");

            if (_bindableMultiAutoCompleteTextView != null)
                _bindableMultiAutoCompleteTextView.TextChanged += BindableMultiAutoCompleteTextView_TextChanged;
        }

        private void BindableMultiAutoCompleteTextView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // When the text becomes empty, the suggestion adapter is refreshed before the empty
            // string is reported to the source.
            if (string.IsNullOrEmpty(_bindableMultiAutoCompleteTextView.Text))
            {
                _bindableMultiAutoCompleteTextView.RefreshAdapter();
            }

            FireValueChanged(_bindableMultiAutoCompleteTextView.Text);
        }

        protected override void Dispose(bool isDisposing)
        {
            // The handler is detached only when an inner view was found, which is the only case in
            // which it could have been attached.
            if (isDisposing && _bindableMultiAutoCompleteTextView != null)
                _bindableMultiAutoCompleteTextView.TextChanged -= BindableMultiAutoCompleteTextView_TextChanged;

            base.Dispose(isDisposing);
        }
    }
}
