/*
 * Resets a SpinnerDefaultEmpty to its first row when the bound AssistantCaptureType becomes null.
 * A non-null value leaves the current selection untouched.
 */
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.Target;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class SpinnerDefaultEmptySelectedRefreshBinding : MvxAndroidTargetBinding
    {
        public ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        public SpinnerDefaultEmptySelectedRefreshBinding(SpinnerDefaultEmpty spinnerDefaultEmpty) : base(spinnerDefaultEmpty) { }

        public override Type TargetType => typeof(Business.Entities.Operation.Assistants.AssistantCaptureType);

        protected override void SetValueImpl(object target, object value)
        {
            var spinnerDefaultEmpty = target as SpinnerDefaultEmpty;

            // Position 0 holds the hint row that the datasource binding inserts. Clearing the
            // source value therefore shows the hint again instead of keeping the previous choice.
            if (value == null)
                spinnerDefaultEmpty.SetSelection(0);
        }
    }
}
