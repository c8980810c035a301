using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    /// <summary>
    /// The text box inside MultiAutoCompleteTextViewLayout (found there by the tag "AutoComplete"):
    /// a comma-separated multi auto-complete over the suggestions the layout hands it.
    /// </summary>
    [Register("pelvidor.mobile.application.droid.controls.views.BindableMultiAutoCompleteTextView")]
    public class BindableMultiAutoCompleteTextView : MultiAutoCompleteTextView
    {
        private List<string> _suggestions = new List<string>();

        public BindableMultiAutoCompleteTextView(Context context) : base(context)
        {
            Initialize();
        }

        public BindableMultiAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        protected BindableMultiAutoCompleteTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private void Initialize()
        {
            SetTokenizer(new CommaTokenizer());
            Threshold = 1;
        }

        /// <summary>
        /// Replaces the suggestions and rebuilds the adapter over them.
        /// </summary>
        public void SetSuggestions(IEnumerable<string> suggestions)
        {
            _suggestions = suggestions?.ToList() ?? new List<string>();
            RefreshAdapter();
        }

        /// <summary>
        /// Builds a new adapter over the current suggestions, so a text box emptied by the user
        /// offers all of them again.
        /// </summary>
        public void RefreshAdapter()
        {
            SetAdapter(new ArrayAdapter<string>(Context, Android.Resource.Layout.SimpleDropDownItem1Line, _suggestions));
        }
    }
}
