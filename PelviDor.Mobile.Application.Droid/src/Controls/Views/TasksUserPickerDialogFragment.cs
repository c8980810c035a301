using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    /// <summary>
    /// Number picker dialog that shows user labels instead of numbers. The picker runs from min to
    /// max, showing the labels in list order; current and the value handed to the listener are
    /// positions in the label list.
    /// </summary>
    public class TasksUserPickerDialogFragment : DialogFragment
    {
        private readonly Context _context;
        private readonly int _min;
        private readonly int _max;
        private readonly int _current;
        private readonly IList<string> _users;
        private readonly NumberPicker.IOnValueChangeListener _listener;
        private string _ok;
        private string _cancel;
        private string _title;
        private NumberPicker _numberPicker;

        public TasksUserPickerDialogFragment(Context context, int min, int max, int current, IList<string> users, NumberPicker.IOnValueChangeListener listener, string ok, string cancel, string title)
        {
            _context = context;
            _min = min;
            _max = max;
            _current = current;
            _users = users;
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
            _numberPicker.MinValue = _min;
            _numberPicker.MaxValue = _max;
            // One label per picker value, the first shown at min.
            _numberPicker.SetDisplayedValues(_users.ToArray());
            // Set after the limits so a position not in the list (-1) is clamped to the first
            // label.
            _numberPicker.Value = _current + _min;

            // Dialog with the picker plus cancel and OK buttons; cancel does nothing.
            AlertDialog.Builder alertDialog = new AlertDialog.Builder(_context);
            alertDialog.SetTitle(_title);
            alertDialog.SetView(view);
            alertDialog.SetNegativeButton(_cancel, (s, a) => { });
            alertDialog.SetPositiveButton(_ok, HandlePositiveButtonClick);

            return alertDialog.Create();
        }

        private void HandlePositiveButtonClick(object sender, EventArgs e)
        {
            // Clears focus first so text typed into the picker's edit field is committed before
            // Value is read.
            _numberPicker.ClearFocus();
            _listener.OnValueChange(_numberPicker, _current, _numberPicker.Value - _min);
        }
    }
}
