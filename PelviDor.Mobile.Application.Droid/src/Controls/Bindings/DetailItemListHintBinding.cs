/*
 * One-way binding that recolours a DetailItemListTextView so that hint text looks different from a
 * real value. It keeps the view passed to the constructor and, on every update, compares that
 * view's current Text with its Hint.
 */
using Android.Graphics;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class DetailItemListHintBinding : MvxAndroidTargetBinding
    {
        private DetailItemListTextView _textView;

        public DetailItemListHintBinding(DetailItemListTextView textView) : base(textView)
        {
            _textView = textView;
        }

        public override Type TargetType
        {
            get
            {
                return typeof(string);
            }
        }

        public override MvxBindingMode DefaultMode
        {
            get
            {
                return MvxBindingMode.OneWay;
            }
        }

        protected override void SetValueImpl(object target, object value)
        {
            if (_textView == null) return;

            // Gray while the shown text equals the hint, black otherwise; the incoming value plays
            // no part in this choice.
            if (_textView.Text == _textView.Hint)
            {
                _textView.SetTextColor(Android.Graphics.Color.Gray);
            }
            else
            {
                _textView.SetTextColor(Android.Graphics.Color.Black);

            }

        }
    }
}
