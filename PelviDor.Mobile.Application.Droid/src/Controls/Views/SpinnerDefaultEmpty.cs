using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Views;
using System;
using System.Collections;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    /// <summary>
    /// Spinner over ItemsSource, like MvxSpinner, whose first entry is a prompt. The bindings put a
    /// hint item at position 0 of the items, so position 0 means "nothing chosen". Rows are the item
    /// template (MvxItemTemplate, MvxDropDownItemTemplate) bound to their item; without a template a
    /// row shows the item's text, and row 0 shows HintValue in light gray.
    /// </summary>
    public class SpinnerDefaultEmpty : Spinner
    {
        private readonly SpinnerDefaultEmptyAdapter _adapter;

        public SpinnerDefaultEmpty(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _adapter = new SpinnerDefaultEmptyAdapter(this)
            {
                ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs),
                DropDownItemTemplateId = MvxAttributeHelpers.ReadDropDownListItemTemplateId(context, attrs)
            };
            Adapter = _adapter;
        }

        protected SpinnerDefaultEmpty(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The prompt text; the bindings copy it into the item they place at position 0.
        /// </summary>
        public string HintValue { get; private set; }

        /// <summary>
        /// The items shown, the prompt item first.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => _adapter?.ItemsSource;
            set
            {
                if (_adapter != null)
                {
                    _adapter.ItemsSource = value;
                }
            }
        }

        /// <summary>
        /// Sets the prompt text, also used as the spinner's dialog prompt, and redraws the rows so
        /// the prompt row shows it.
        /// </summary>
        public void SetHintValue(string hintValue)
        {
            HintValue = hintValue;
            Prompt = hintValue;
            _adapter?.NotifyDataSetChanged();
        }

        /// <summary>
        /// Rows of the spinner: one a item of ItemsSource, as MvxSpinner's MvxAdapter (so SelectedItem
        /// binds through it); without a template, row 0 shows HintValue in light gray.
        /// </summary>
        private sealed class SpinnerDefaultEmptyAdapter : MvxAdapter
        {
            private readonly SpinnerDefaultEmpty _spinner;

            public SpinnerDefaultEmptyAdapter(SpinnerDefaultEmpty spinner) : base(spinner.Context)
            {
                _spinner = spinner;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                return ItemTemplateId != 0 ? base.GetView(position, convertView, parent) : GetTextView(position, convertView, parent);
            }

            public override View GetDropDownView(int position, View convertView, ViewGroup parent)
            {
                return ItemTemplateId != 0 || DropDownItemTemplateId != 0 ? base.GetDropDownView(position, convertView, parent) : GetTextView(position, convertView, parent);
            }

            private View GetTextView(int position, View convertView, ViewGroup parent)
            {
                var item = this[position];
                var textView = convertView as TextView ?? new TextView(parent?.Context ?? _spinner.Context);
                if (position == 0)
                {
                    textView.Text = _spinner.HintValue ?? item?.ToString();
                    textView.SetTextColor(Color.LightGray);
                }
                else
                {
                    textView.Text = item?.ToString();
                    textView.SetTextColor(Color.Black);
                }

                return textView;
            }
        }
    }
}
