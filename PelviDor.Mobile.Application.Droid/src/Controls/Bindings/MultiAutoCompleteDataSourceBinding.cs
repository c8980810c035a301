/*
 * One-way binding that hands a sequence of strings from the view model to the autocomplete layout
 * as its suggestion values. It hooks no view events.
 */
using MvvmCross.Platforms.Android.Binding.Target;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PelviDor.Mobile.Application.Droid.Controls.Bindings
{
    /// <summary>
    /// Gives the autocomplete layout its suggestion list; null leaves the previous suggestions.
    /// </summary>
    public class MultiAutoCompleteDataSourceBinding : MvxAndroidTargetBinding
    {
        public MultiAutoCompleteDataSourceBinding(MultiAutoCompleteTextViewLayout customMultiAutoCompleteTextView) : base(customMultiAutoCompleteTextView) { }

        public override Type TargetType => typeof(ObservableCollection<string>);

        protected override void SetValueImpl(object target, object value)
        {
            var multiAutoCompleteViewLayout = target as MultiAutoCompleteTextViewLayout;

            if (multiAutoCompleteViewLayout == null) return;

            // The cast needs only IEnumerable<string>, so any string sequence works, not just the
            // declared ObservableCollection<string>. A sequence of other elements throws.
            if (value != null)
                multiAutoCompleteViewLayout.ApplyAutoCompleteValues((IEnumerable<string>)value);
        }
    }
}
