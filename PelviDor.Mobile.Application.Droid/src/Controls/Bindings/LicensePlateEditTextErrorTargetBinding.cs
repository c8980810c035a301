/*
 * One-way binding that forwards a validation message from the view model to a LicensePlateEditText
 * through SetCustomError. A null message is turned into an empty string, so the view always
 * receives a string and clearing the error in the model clears it on screen.
 */
using Android.Graphics;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class LicensePlateEditTextErrorTargetBinding : MvxAndroidTargetBinding
    {

        private LicensePlateEditText _editText;

        public LicensePlateEditTextErrorTargetBinding(LicensePlateEditText editText) : base(editText)
        {
            _editText = editText;
        }

        public override Type TargetType
        {
            get { return typeof(string); }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        protected override void SetValueImpl(object target, object value)
        {
            LicensePlateEditText targetView = target as LicensePlateEditText;

            // The guard checks the field set in the constructor, while the calls below use the
            // target parameter cast to LicensePlateEditText.
            if (_editText == null
               )
                return;

            if (value == null)
            {
                targetView.SetCustomError(string.Empty);
                return;
            }
           
            targetView.SetCustomError((string)value);
        }
    }
}
