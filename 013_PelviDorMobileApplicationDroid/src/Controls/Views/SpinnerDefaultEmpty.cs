using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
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
            _adapter = new SpinnerDefaultEmptyAdapter(this, MvxAndroidBindingContextHelpers.Current())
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
        /// Rows of the spinner: one a item of ItemsSource.
        /// </summary>
        private sealed class SpinnerDefaultEmptyAdapter : BaseAdapter<object>
        {
            private readonly SpinnerDefaultEmpty _spinner;
            private readonly IMvxAndroidBindingContext _bindingContext;
            private IEnumerable _itemsSource;

            public SpinnerDefaultEmptyAdapter(SpinnerDefaultEmpty spinner, IMvxAndroidBindingContext bindingContext)
            {
                _spinner = spinner;
                _bindingContext = bindingContext;
            }

            public int ItemTemplateId { get; set; }

            public int DropDownItemTemplateId { get; set; }

            public IEnumerable ItemsSource
            {
                get => _itemsSource;
                set
                {
                    _itemsSource = value;
                    NotifyDataSetChanged();
                }
            }

            public override int Count => _itemsSource.Count();

            public override object this[int position] => _itemsSource.ElementAt(position);

            public override long GetItemId(int position) => position;

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                return GetBoundView(position, convertView, parent, ItemTemplateId);
            }

            public override View GetDropDownView(int position, View convertView, ViewGroup parent)
            {
                return GetBoundView(position, convertView, parent, DropDownItemTemplateId != 0 ? DropDownItemTemplateId : ItemTemplateId);
            }

            private View GetBoundView(int position, View convertView, ViewGroup parent, int templateId)
            {
                var item = this[position];
                var context = parent?.Context ?? _spinner.Context;

                if (templateId != 0)
                {
                    // A recycled row keeps its bindings and only takes the new item.
                    var rowContext = convertView == null ? null : MvxAndroidBindingContextHelpers.FindBindingContext(convertView);
                    if (rowContext != null)
                    {
                        rowContext.DataContext = item;
                        return convertView;
                    }

                    rowContext = new MvxAndroidBindingContext(context, _bindingContext?.LayoutInflaterHolder, item);
                    return rowContext.BindingInflate(templateId, parent, false);
                }

                var textView = convertView as TextView ?? new TextView(context);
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
