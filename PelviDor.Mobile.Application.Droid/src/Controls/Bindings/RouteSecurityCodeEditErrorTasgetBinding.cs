/*
 * Shows an error message from the view model on a RouteSecurityCodeEditText through
 * SetCustomError.
 */
using System;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class RouteSecurityCodeEditErrorTasgetBinding : MvxAndroidTargetBinding
    {
        private RouteSecurityCodeEditText _editText;

        public RouteSecurityCodeEditErrorTasgetBinding(RouteSecurityCodeEditText editText) : base(editText)
        {
            _editText = editText;
        }

        public override Type TargetType => typeof(string);


        /// <summary>
        /// TwoWay is the default, but this class raises no changed value, so text only flows from
        /// the view model to the control.
        /// </summary>
        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            var editText = target as RouteSecurityCodeEditText;

            if (_editText == null)
            {
                return;
            }

            // Null becomes an empty string, so clearing the error still reaches SetCustomError and
            // replaces any earlier message.
            if (value == null)
            {
                editText.SetCustomError(string.Empty);
            }
            else
            {
                editText.SetCustomError((string)value);
            }

        }
    }
}
