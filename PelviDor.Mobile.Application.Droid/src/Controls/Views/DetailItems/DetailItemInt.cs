/*
 * A text view that works as an integer field. A tap opens a number picker dialog that starts at
 * the current text value and is limited by MinValue and MaxValue. Each value the picker reports is
 * written back into the text.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android;
using System;
using DetailItemIntDialogFragment = PelviDor.Mobile.Application.Droid.Controls.Views.NumberPickerDialogFragment;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.DetailItems
{
    public class DetailItemInt : TextView, Android.Views.View.IOnClickListener, NumberPicker.IOnValueChangeListener
    {
        public ITextLanguageBinder TextSource
        {
            get
            {
                return Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            }
        }

        /// <summary>
        /// Passed to the dialog as its bounds. Both are 0 until assigned.
        /// </summary>
        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        public DetailItemInt(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.SetOnClickListener(this);
        }

        public void OnClick(Android.Views.View v)
        {
            // The start value stays 0 when the text is empty, is not a number, or overflows Int32,
            // because every parse exception is caught.
            int currentVal = 0;
            try
            {
                if (!String.IsNullOrEmpty(this.Text))
                    currentVal = Convert.ToInt32(this.Text);
            }
            catch (Exception)
            {

            }
            // This view is passed as the value-change listener, so picker updates arrive in
            // OnValueChange.
            DetailItemIntDialogFragment addFragment = new DetailItemIntDialogFragment(
                Context,
                MinValue,
                MaxValue,
                currentVal,
                this,
                TextSource.GetText("Label_Button_Ok"),
                TextSource.GetText("Label_Button_Cancel"),
                "");
            addFragment.OnCreateDialog(new Bundle());
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            // Shown through the fragment manager of the current top activity, under the tag
            // NumberPicker.
            addFragment.Show(activity.Activity.FragmentManager, "NumberPicker");
        }

        public void OnValueChange(NumberPicker picker, int oldVal, int newVal)
        {
            this.Text = newVal.ToString();
        }
    }
}
