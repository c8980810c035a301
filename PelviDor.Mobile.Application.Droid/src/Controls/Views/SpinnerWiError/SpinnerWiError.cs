/*
 * A dropdown-style field: it inflates its own layout, shows a light-gray hint until a value is
 * chosen, then shows the chosen object's configured property in black. Tapping the value text or
 * the arrow opens a reusable fragment dialog, given the current options as its data context.
 * Construction reads the list item template id and the name of the displayed property from XML
 * attributes. OnOptionSelected stores a choice and raises OnSelectValue, while SetSelectedValue
 * only stores and displays it. ApplyItemSource must run before a tap, or the dialog gets a null
 * data context.
 */
using System;
using System.Collections;
using System.Reflection;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Droid.Views.Configuration;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.ResourceHelpers;
using MvvmCross.Platforms.Android.Binding.Views;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.SpinnerWiError
{
    /// <summary>
    /// Acts as its own click listener for both the value text and the arrow image.
    /// </summary>
    public class SpinnerWiError : MvxLinearLayout, View.IOnClickListener
    {
        private SpinnerWiErrorFragment _spinnerWiErrorFragment;
        private TextView _valueTextView;
        private EditText _editTextError;
        private ImageView _arrowImkageView;
        private string _hint;
        private object _selectedOption;
        private IEnumerable _options;
        /// <summary>
        /// Resolves the log provider again on every access.
        /// </summary>
        protected IMvxLog Tracer => Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor(nameof(SpinnerWiError));
        /// <summary>
        /// Name of the property read by reflection from each selected option; stays empty if the
        /// attribute is absent.
        /// </summary>
        private string _valueProperty = "";
        public delegate void SelectValueEvent(object sender, object value);
        private int _templateId;
        public event SelectValueEvent OnSelectValue;
        public SpinnerWiError(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Runs before the fragment is built at the end of the constructor, so _templateId is
            // already set when it is passed along.
            ParseAttributes(context, attrs);

            // Inflated without attaching to the root, so the next line adds it as the single
            // child.
            var view = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.SpinnerWiError, this, false);

            this.AddView(view);

            _valueTextView = FindViewById<TextView>(Resource.Id.SpinnerValue);
            if (_valueTextView != null)
                _valueTextView.SetOnClickListener(this);

            _editTextError = FindViewById<EditText>(PelviDor.Mobile.Application.Droid.Resource.Id.EditTextError);
            _arrowImkageView = FindViewById<ImageView>(Resource.Id.ArrowImageView);
            if (_arrowImkageView != null)
                _arrowImkageView.SetOnClickListener(this);

            // Created once and reused on every tap; only its data context changes.
            _spinnerWiErrorFragment = new SpinnerWiErrorFragment(Context, this, _templateId);
        }

        protected virtual void ParseAttributes(Context context, IAttributeSet attrs)
        {
            // Null attributes throw, so this view cannot be built from code without an attribute
            // set.
            if (attrs == null)
            {
                throw new ArgumentNullException(nameof(attrs));
            }

            // The app's Resource class is found through MvvmCross, and its nested Styleable type
            // holds the attribute arrays and indexes as static fields.
            Type attribType = Mvx.IoCProvider.Resolve<IMvxAppResourceTypeFinder>().Find().GetNestedType("Styleable");

            // A missing array falls back to an empty one, so no custom attributes are read.
            var propertyIds = (int[])SafeGetFieldValue(attribType, $"{nameof(SpinnerWiError)}", new int[0]);
            var typedArray = context.ObtainStyledAttributes(attrs, propertyIds, 0, 0);
            _templateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            // A missing index field falls back to 0, the first attribute in the array.
            _valueProperty = typedArray.GetString((int)SafeGetFieldValue(attribType, $"{nameof(SpinnerWiError)}_ValueProperty", 0));
        }

        /// <summary>
        /// Looks up a public static field by name; if it is missing, it logs an error and returns
        /// the given default instead of throwing.
        /// </summary>
        protected object SafeGetFieldValue(Type styleable, String fieldName, object defaultValue)
        {
            var attributeField = styleable.GetField(fieldName);

            if (attributeField == null)
            {
                Tracer.Error("Missing stylable field " + fieldName);
                return defaultValue;
            }

            return attributeField.GetValue(null);
        }

        public void ApplyError(string error)
        {
            if (_editTextError != null)
                _editTextError.Error = error;
        }

        /// <summary>
        /// The hint is always stored, but a null or empty hint leaves the displayed text and color
        /// unchanged.
        /// </summary>
        public void ApplyHintValue(string hint)
        {
            _hint = hint;

            if (!string.IsNullOrEmpty(hint))
            {
                if (_valueTextView != null)
                {
                    _valueTextView.SetTextColor(Color.LightGray);
                    _valueTextView.Text = hint;
                }
            }
        }

        public void ApplyItemSource(IEnumerable values)
        {
            _options = values;
        }

        /// <summary>
        /// Taps are ignored while the view is disabled; the tag lookup keeps a second copy of the
        /// dialog from opening while one is showing.
        /// </summary>
        public void OnClick(View v)
        {
            if (this.Enabled)
            {
                var activity = Context as FragmentActivity;
                _spinnerWiErrorFragment.DataContext = _options;
                if (activity.SupportFragmentManager.FindFragmentByTag("spinneroptions") == null)
                    _spinnerWiErrorFragment.Show(activity.SupportFragmentManager, "spinneroptions");
            }
        }
        public void OnOptionSelected(object option)
        {
            SetSelectedValue(option);

            if (OnSelectValue != null)
                OnSelectValue(this, option);
        }

        /// <summary>
        /// A null value skips the display update, so the old text stays, but _selectedOption is
        /// still cleared. Example: an option whose property Name is "Knee", with ValueProperty
        /// "Name", shows "Knee" in black.
        /// </summary>
        public void SetSelectedValue(object value)
        {
            var stringValue = value?.GetType().GetProperty(_valueProperty).GetValue(value, null).ToString();

            if (value != null && !string.IsNullOrEmpty(stringValue))
            {
                if (_valueTextView != null)
                {
                    _valueTextView.SetTextColor(Color.Black);
                    _valueTextView.Text = stringValue;
                }
            }

            _selectedOption = value;
        }

        /// <summary>
        /// Same reflection lookup as SetSelectedValue, without the null check on the source.
        /// </summary>
        public static object GetPropValue(object src, string propName)
        {
            return src.GetType().GetProperty(propName).GetValue(src, null);
        }
    }
}
