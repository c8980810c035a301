/*
 * A text view that works as a date field. A tap opens a date picker that starts at the date in the
 * text, and the picked date is written back as day/month/year. Both parsing and formatting use the
 * current culture, so the date separator is the same in both directions.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android;
using System;
using System.Globalization;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.DetailItems
{
    public class DetailItemDatetime : TextView, Android.Views.View.IOnClickListener, DatePickerDialog.IOnDateSetListener
    {
        public ITextLanguageBinder TextSource
        {
            get
            {
                // Resolved from the IoC container on every access.
                return Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            }
        }

        public DetailItemDatetime(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.SetOnClickListener(this);
        }

        public void OnClick(Android.Views.View v)
        {
            DateTime currentDate;

            try
            {
                currentDate = DateTime.ParseExact(this.Text, "dd/MM/yyyy", CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                // Text that does not match dd/MM/yyyy, including empty text, makes the picker
                // start at today.
                currentDate = DateTime.Now;
            }

            // DatePickerDialog months start at zero, so month 3 read from the text is passed as 2.
            var dialog = new DatePickerDialog(Context, this, currentDate.Year, currentDate.Month - 1, currentDate.Day);
            // The dialog's buttons exist only after Show, so their labels are replaced after this
            // call.
            dialog.Show();
            ((TextView)dialog.GetButton((int)DialogButtonType.Positive)).Text = TextSource.GetText("Label_Button_Ok");
            ((TextView)dialog.GetButton((int)DialogButtonType.Negative)).Text = TextSource.GetText("Label_Button_Cancel");
        }

        public void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth)
        {
            try
            {
                // Turns the zero-based month back into a normal one: the picker's 2 becomes month
                // 3.
                DateTime selected = new DateTime(year, (month + 1), dayOfMonth);
                this.Text = selected.ToString("dd/MM/yyyy");
                SetTextColor(string.IsNullOrEmpty(Text) ? Color.LightGray : Color.Black);
            }
            catch (FormatException)
            {
            }
        }
    }
}
