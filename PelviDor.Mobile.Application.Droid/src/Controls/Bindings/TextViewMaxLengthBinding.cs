/*
 * One-way binding that limits how many characters a TextView accepts by rewriting its input
 * filters. The bound number becomes a single length filter while all other filters stay in place.
 */
using Android.Text;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;
using System.Linq;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class TextViewMaxLengthBinding : MvxAndroidTargetBinding
    {
        public TextView TextView { get { return Target as TextView; } }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        public TextViewMaxLengthBinding(TextView textView) : base(textView)
        { }

        public override Type TargetType
        {
            get
            {
                return typeof(int);
            }
        }

        protected override void SetValueImpl(object target, object value)
        {
            var textView = target as TextView;
            if (textView == null) return;
            if (value != null)
            {
                // Existing length filters are removed first so repeated updates replace the limit
                // instead of stacking; with two length filters the smaller would win.
                var preFilters = textView.GetFilters().ToList();
                preFilters.RemoveAll(f => f is InputFilterLengthFilter);
                // The unboxing cast needs a boxed int; a long or a string from the source throws
                // InvalidCastException.
                preFilters.Add(new InputFilterLengthFilter((int)value));
                textView.SetFilters(preFilters.ToArray());
            }
        }
    }
}
