/*
 * Sets the hint of a SpinnerDefaultEmpty from a bound value, converted to text and passed to
 * SetHintValue.
 */
using Android.Content;
using System;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using MvvmCross.Binding;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    public class SpinnerDefaultEmptyHintFieldResourceBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Resolved from the MvvmCross container anew on each access.
        /// </summary>
        public ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        public SpinnerDefaultEmptyHintFieldResourceBinding(SpinnerDefaultEmpty spinnerDefaultEmpty) : base(spinnerDefaultEmpty)
        {
        }

        public override Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            var spinnerDefaultEmpty = target as SpinnerDefaultEmpty;
            // A null value is skipped, so the spinner keeps its previous hint; any other value
            // becomes text through ToString.
            if (value != null)
            {
                spinnerDefaultEmpty.SetHintValue(value.ToString());
            }
        }
    }
}
