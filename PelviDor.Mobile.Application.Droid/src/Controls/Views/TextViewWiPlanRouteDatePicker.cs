/*
 * Like the plain time picker text view, but the text carries the localized "Label_Item_Start"
 * label before the time. The label is stripped before parsing and written back in front of the
 * picked time.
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
    public class TextViewWiPlanRouteDatePicker : TextView, View.IOnClickListener, TimePickerDialog.IOnTimeSetListener
    {
        public ITextLanguageBinder TextSource { get => Mvx.IoCProvider.Resolve<ITextLanguageBinder>(); }

        public TextViewWiPlanRouteDatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetOnClickListener(this);
        }

        public void OnClick(View v)
        {
            // Example: with the label "Start", "Start 14:30" becomes " 14:30" and parses to hour
            // 14 and minute 30. Leftover text that cannot be parsed throws.
            var date = Convert.ToDateTime(Text.Replace(TextSource.GetText("Label_Item_Start"), ""));

            TimePickerDialog pickerDialog = new TimePickerDialog(Context, this, date.Hour, date.Minute, true);

            // The buttons exist only after Show. Here -1 is the positive button and -2 the
            // negative one.
            pickerDialog.Show();
            ((TextView)pickerDialog.GetButton(-1)).Text = TextSource.GetText("Label_Button_Ok");
            ((TextView)pickerDialog.GetButton(-2)).Text = TextSource.GetText("Label_Button_Cancel");
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // Example: hour 7 and minute 5 give "Start 07:05", with one space between the label
            // and the time.
            Text = string.Format("{0} {1:00}:{2:00}", TextSource.GetText("Label_Item_Start"), hourOfDay, minute);
        }
    }
}
