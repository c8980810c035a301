/*
 * Shows a titled alert dialog holding a NumberPicker and reports the chosen number to a listener.
 * The constructor only stores the range, start value, button texts and listener. OnCreateDialog
 * inflates the layout and sets up the picker, then builds the dialog. HandlePositiveButtonClick
 * reads the picker that OnCreateDialog created.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
	public class NumberPickerDialogFragment : DialogFragment
	{
		/// <summary>
		/// Used for both the inflater and the dialog builder, instead of the fragment's own
		/// activity.
		/// </summary>
		private readonly Context _context;
		private readonly int _min;
		private readonly int _max;
		private readonly int _current;
		private readonly NumberPicker.IOnValueChangeListener _listener;
		private string _ok;
		private string _cancel;
		private string _title;
		private NumberPicker _numberPicker;

		public NumberPickerDialogFragment(Context context, int min, int max, int current, NumberPicker.IOnValueChangeListener listener, string ok, string cancel, string title)
		{
			_context = context;
			_min = min;
			_max = max;
			_current = current;
			_listener = listener;
			_ok = ok;
			_cancel = cancel;
			_title = title;
		}

		public override Dialog OnCreateDialog(Bundle savedState)
		{
			var inflater = (Android.Views.LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
			var view = inflater.Inflate(Resource.Layout.number_picker_dialog, null);
			_numberPicker = view.FindViewById<NumberPicker>(Resource.Id.numberPicker);
			_numberPicker.MaxValue = _max;
			_numberPicker.MinValue = _min;
			// Set after the bounds so the value is checked against the new range.
			_numberPicker.Value = _current;
			_numberPicker.SetFormatter(new NumberPickerFormatter());

			AlertDialog.Builder alertDialog = new AlertDialog.Builder(_context);
			alertDialog.SetTitle(_title);
			alertDialog.SetView(view);
			// Empty handler: cancelling just closes the dialog without notifying the listener.
			alertDialog.SetNegativeButton(_cancel, (s, a) => { });
			alertDialog.SetPositiveButton(_ok, HandlePositiveButtonClick);

			return alertDialog.Create();
		}

		private void HandlePositiveButtonClick(object sender, EventArgs e)
		{
			// Clearing focus commits any typed-in text, so Value holds it before it is read.
			_numberPicker.ClearFocus();
			// The old value is always passed as 1, not the original _current.
			_listener.OnValueChange(_numberPicker, 1, _numberPicker.Value);
		}
	}
}
