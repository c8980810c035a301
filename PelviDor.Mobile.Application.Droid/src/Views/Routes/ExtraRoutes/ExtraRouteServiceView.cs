/*
 * Fragment for the extra-route service form; tapping the dateEdit field opens a date picker. The
 * picker starts at the view model's Date. OnDateSet replaces only the year, month and day, keeps
 * the time of day, and rewrites DateString to match. Android pickers count months from zero while
 * DateTime counts from one, so the month is shifted by one in each direction.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalvaNex.Core.Models;
using JalvaNex.Libraries.Core.Models;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Routes;
using PelviDor.Mobile.Application.Core.ViewModels;
using PelviDor.Mobile.Application.Core.ViewModels.Routes.ExtraRoutes;
using PelviDor.Mobile.Application.Droid.Controls.Utilities;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.Droid.Controls;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Routes.ExtraRoutes;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Plugin.CurrentActivity;
using DialogButtonType = Android.Content.DialogButtonType;

namespace PelviDor.Mobile.Application.Droid.Views.Routes.ExtraRoutes
{
    [Register("pelvidor.mobile.application.droid.views.routes.extraroutes.ExtraRouteServiceView")]
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.contentFrame, addToBackStack: true)]
    public class ExtraRouteServiceView : PelviDorHostedFragmentView<ExtraRouteServiceViewModel>, DatePickerDialog.IOnDateSetListener, View.IOnClickListener
    {
        /// <summary>
        /// Holds the inflated root from OnCreateView.
        /// </summary>
        private View _view;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Assumes the base class returns a view, since it is used at once without a check.
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            _view.FindViewById<TextView>(Resource.Id.dateEdit).SetOnClickListener(this);

            // Set on every view creation so the keyboard pans the activity window rather than
            // resizing it.
            Activity.Window.SetSoftInputMode(SoftInput.AdjustPan);

            return _view;
        }

        /// <summary>
        /// Called by the picker once the user confirms a date.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            if (TypedViewModel != null)
            {
                // The month is shifted from the picker's zero-based value, so 2 becomes 3. Hour,
                // minute and second are copied from the old Date, and milliseconds are not carried
                // over.
                TypedViewModel.Date = new DateTime(year, monthOfYear + 1, dayOfMonth, TypedViewModel.Date.Hour, TypedViewModel.Date.Minute, TypedViewModel.Date.Second);
                // Keeps the displayed text in step with Date; day 7 of month 3 shows as 07/03/
                // followed by the four-digit year.
                TypedViewModel.DateString = TypedViewModel.Date.ToString("dd/MM/yyyy");
            }
        }

        public void OnClick(View v)
        {
            // Only the date field opens a picker; clicks on other views are ignored.
            if (v.Id == Resource.Id.dateEdit)
            {
                // The month is shifted down by one because the picker expects a zero-based month,
                // so month 3 opens as 2.
                DatePickerDialog dateTimePickerDialog = new DatePickerDialog(Context, this, TypedViewModel.Date.Year, TypedViewModel.Date.Month - 1, TypedViewModel.Date.Day);
                // Asks the picker not to show its calendar view alongside the date fields.
                dateTimePickerDialog.DatePicker.CalendarViewShown = false;
                // Shown before the captions are set, since the buttons exist only after the dialog
                // is shown.
                dateTimePickerDialog.Show();

                ((TextView)dateTimePickerDialog.GetButton((int)DialogButtonType.Positive)).Text = TypedViewModel.TextSource.GetText("Label_Button_Ok");
                ((TextView)dateTimePickerDialog.GetButton((int)DialogButtonType.Negative)).Text = TypedViewModel.TextSource.GetText("Label_Button_Cancel");
            }
        }
    }
}
