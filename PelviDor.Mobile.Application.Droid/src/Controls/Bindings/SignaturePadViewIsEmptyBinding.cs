/*
 * Reports whether a CustomSignaturePadView is blank to a boolean source property.
 * SubscribeToEvents hooks the pad's SignatureChanged event, and each change fires the pad's
 * current IsBlank value. Dispose unhooks the same handler. Values coming from the source do not
 * change the pad.
 */
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Target;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using SignaturePad;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class SignaturePadViewIsEmptyBinding : MvxAndroidTargetBinding
    {
        private CustomSignaturePadView _signaturePadView;

        public SignaturePadViewIsEmptyBinding(CustomSignaturePadView signaturePadView) : base(signaturePadView)
        {
            _signaturePadView = signaturePadView;
        }

        public override Type TargetType => typeof(bool);

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(object target, object value)
        {
            if (!(target is SignaturePadView signaturePadView)) return;
        }

        public override void SubscribeToEvents()
        {
            // With a null pad no handler is attached, so the source is never updated.
            if (_signaturePadView == null) return;

            _signaturePadView.SignatureChanged += _signaturePadView_SignatureChanged;
        }

        private void _signaturePadView_SignatureChanged(object source, EventArgs e)
        {
            // IsBlank is read at the moment the event fires, so the source receives the state that
            // follows each change.
            FireValueChanged(_signaturePadView.IsBlank);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (_signaturePadView != null))
                _signaturePadView.SignatureChanged -= _signaturePadView_SignatureChanged;

            base.Dispose(disposing);
        }
    }
}
