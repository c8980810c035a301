/*
 * Tapping the view opens a 24-hour time picker seeded from the current text. The picker's buttons
 * get localized labels, and the chosen time is written back as HH:mm.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using MvvmCross.Localization;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    public class TextViewWiDatePicker : TextView, View.IOnClickListener, TimePickerDialog.IOnTimeSetListener
    {
        public ITextLanguageBinder TextSource { get => Mvx.IoCProvider.Resolve<ITextLanguageBinder>(); }

        public TextViewWiDatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetOnClickListener(this);
        }

        public void OnClick(View v)
        {
            // Parsed with the current culture. Text such as "08:05" yields hour 8 and minute 5,
            // and text that cannot be parsed throws.
            var date = Convert.ToDateTime(Text);

            TimePickerDialog pickerDialog = new TimePickerDialog(Context, this, date.Hour, date.Minute, true);

            // The buttons exist only after Show. Here -1 is the positive button and -2 the
            // negative one.
            pickerDialog.Show();
            ((TextView)pickerDialog.GetButton(-1)).Text = TextSource.GetText("Label_Button_Ok");
            ((TextView)pickerDialog.GetButton(-2)).Text = TextSource.GetText("Label_Button_Cancel");

        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // Example: hour 9 and minute 5 become "09:05".
            Text = string.Format("{0:00}:{1:00}", hourOfDay, minute);
        }
    }
}
