/*
 * Binds a TextView's text to a string property in both directions. SetValueImpl writes the
 * view-model value into the view. SubscribeToEvents adds a weak AfterTextChanged subscription
 * whose handler sends the current text back, and Dispose releases that subscription.
 */
using Android.Text;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.WeakSubscription;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class TextViewTextBinding : MvxAndroidTargetBinding
    {
        public TextView TextView => Target as TextView;

        public TextViewTextBinding(TextView detailItemInt) : base(detailItemInt)
        {
        }

        public override Type TargetType => typeof(string);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        /// <summary>
        /// Kept so Dispose can end the subscription; being weak, it does not let the view keep this
        /// binding alive.
        /// </summary>
        MvxAndroidTargetEventSubscription<TextView, AfterTextChangedEventArgs> _subscription;

        protected override void SetValueImpl(object target, object value)
        {
            var detailItemText = target as TextView;
            if (detailItemText == null)
            {
                return;
            }

            // Null values are ignored, leaving the old text shown.
            if (value != null)
            {
                detailItemText.SetText(value.ToString(), TextView.BufferType.Normal);
            }
        }

        public override void SubscribeToEvents()
        {
            _subscription = TextView.WeakSubscribe<TextView, AfterTextChangedEventArgs>("AfterTextChanged", DetailItemTextChanged);
        }

        void DetailItemTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            // Text set in SetValueImpl also raises AfterTextChanged, so a value written from the
            // view model is sent back through this handler too.
            FireValueChanged(TextView.Text);
        }


        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _subscription?.Dispose();
                // Cleared so a second Dispose finds nothing left to release.
                _subscription = null;
            }

            base.Dispose(isDisposing);
        }
    }

}
