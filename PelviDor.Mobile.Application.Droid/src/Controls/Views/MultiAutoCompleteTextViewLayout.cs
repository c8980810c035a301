using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    /// <summary>
    /// A labelled multi auto-complete text box: a TextInputLayout (hint and error message) holding
    /// a BindableMultiAutoCompleteTextView tagged "AutoComplete". The MultiAutoComplete* target
    /// bindings registered in Setup set it through the Apply* methods.
    /// </summary>
    [Register("pelvidor.mobile.application.droid.controls.views.MultiAutoCompleteTextViewLayout")]
    public class MultiAutoCompleteTextViewLayout : LinearLayout
    {
        public const string AutoCompleteTag = "AutoComplete";

        private TextInputLayout _inputLayout;
        private int _maxLength;
        private bool _blockJsonCharacters;

        public MultiAutoCompleteTextViewLayout(Context context) : base(context)
        {
            Initialize(context, null);
        }

        public MultiAutoCompleteTextViewLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        protected MultiAutoCompleteTextViewLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The text box the user types in.
        /// </summary>
        public BindableMultiAutoCompleteTextView CurrentBindableMultiAutoCompleteTextView { get; private set; }

        private void Initialize(Context context, IAttributeSet attrs)
        {
            Orientation = Orientation.Vertical;

            _inputLayout = new TextInputLayout(context);
            CurrentBindableMultiAutoCompleteTextView = new BindableMultiAutoCompleteTextView(context)
            {
                Tag = new Java.Lang.String(AutoCompleteTag)
            };

            _inputLayout.AddView(CurrentBindableMultiAutoCompleteTextView);
            AddView(_inputLayout);
        }

        public void ApplyTextValue(string text)
        {
            var textView = CurrentBindableMultiAutoCompleteTextView;
            // Writing back the text the user just typed would move the cursor to the start.
            if (textView.Text == text)
            {
                return;
            }

            textView.Text = text;
            textView.SetSelection(textView.Length());
        }

        public void ApplyHintValue(string hint)
        {
            _inputLayout.Hint = hint;
        }

        public void ApplyErrorMessage(string errorMessage)
        {
            _inputLayout.ErrorEnabled = !string.IsNullOrEmpty(errorMessage);
            _inputLayout.Error = errorMessage;
        }

        public void ApplyAutoCompleteValues(IEnumerable<string> values)
        {
            CurrentBindableMultiAutoCompleteTextView.SetSuggestions(values);
        }

        /// <summary>
        /// When true, a tap on the text box selects its whole text, so typing replaces it.
        /// </summary>
        public void ApplyClickChangeAlltextValue(bool selectAllOnClick)
        {
            var textView = CurrentBindableMultiAutoCompleteTextView;
            textView.Click -= OnTextViewClickSelectAll;
            if (selectAllOnClick)
            {
                textView.Click += OnTextViewClickSelectAll;
            }
        }

        private void OnTextViewClickSelectAll(object sender, EventArgs e)
        {
            CurrentBindableMultiAutoCompleteTextView.SelectAll();
        }

        /// <summary>
        /// When true, the text can't be edited (the value is shown only).
        /// </summary>
        public void ApplyDisableEditText(bool disable)
        {
            var textView = CurrentBindableMultiAutoCompleteTextView;
            textView.Enabled = !disable;
            textView.Focusable = !disable;
            textView.FocusableInTouchMode = !disable;
        }

        public void ApplyMultiline(bool multiline)
        {
            var textView = CurrentBindableMultiAutoCompleteTextView;
            textView.InputType = multiline
                ? textView.InputType | InputTypes.TextFlagMultiLine
                : textView.InputType & ~InputTypes.TextFlagMultiLine;
        }

        public void ApplyNumberInputType(bool number)
        {
            CurrentBindableMultiAutoCompleteTextView.InputType = number ? InputTypes.ClassNumber : InputTypes.ClassText;
        }

        public void ApplyIsBold(bool bold)
        {
            CurrentBindableMultiAutoCompleteTextView.Typeface = Typeface.DefaultFromStyle(bold ? TypefaceStyle.Bold : TypefaceStyle.Normal);
        }

        public void ApplyMaxLengthValue(int maxLength)
        {
            _maxLength = maxLength;
            ApplyFilters();
        }

        /// <summary>
        /// When true, the characters that would break the JSON the text is sent in (quotes,
        /// backslash, braces and brackets) can't be typed.
        /// </summary>
        public void ApplyBlockJsonCaracter(bool block)
        {
            _blockJsonCharacters = block;
            ApplyFilters();
        }

        private void ApplyFilters()
        {
            var filters = new List<IInputFilter>();
            if (_maxLength > 0)
            {
                filters.Add(new InputFilterLengthFilter(_maxLength));
            }

            if (_blockJsonCharacters)
            {
                filters.Add(new JsonCharactersInputFilter());
            }

            CurrentBindableMultiAutoCompleteTextView.SetFilters(filters.ToArray());
        }

        private sealed class JsonCharactersInputFilter : Java.Lang.Object, IInputFilter
        {
            private static readonly char[] _blocked = { '"', '\\', '{', '}', '[', ']' };

            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                var typed = source.ToString().Substring(start, end - start);
                if (typed.IndexOfAny(_blocked) < 0)
                {
                    // null keeps the typed text as it is.
                    return null;
                }

                return new Java.Lang.String(new string(typed.Where(c => !_blocked.Contains(c)).ToArray()));
            }
        }
    }
}
