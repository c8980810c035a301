/*
 * Same error-forwarding binding as for the plain licence plate field, here targeting
 * LoadVehiclesLicensePlateEditText: each message from the view model reaches SetCustomError
 * one-way, and null becomes an empty string.
 */
using PelviDor.Mobile.Application.Droid.Controls.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class LoadVehiclesLicensePlateEditTextErrorTargetBinding : MvxAndroidTargetBinding
    {

        private LoadVehiclesLicensePlateEditText _editText;

        public LoadVehiclesLicensePlateEditTextErrorTargetBinding(LoadVehiclesLicensePlateEditText editText) : base(editText)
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
            LoadVehiclesLicensePlateEditText targetView = target as LoadVehiclesLicensePlateEditText;

            if (_editText == null
               )
                return;

            // Mapping null to string.Empty gives the view one representation of no error instead
            // of two.
            if (value == null)
            {
                targetView.SetCustomError(string.Empty);
                return;
            }

            // The cast requires a string source; any other non-null type throws
            // InvalidCastException.
            targetView.SetCustomError((string)value);
        }
    }
}
