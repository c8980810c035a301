/*
 * A fragment for creating a task, hosted in the host view model's content area. Clicks on the
 * date, time and user texts open a date picker, a 24-hour time picker and a user number picker,
 * each seeded from the view model. Their callbacks write back into the view model's Date and user.
 * The message body is capped at five lines by BodyTextWatcher, which is declared here and also
 * used by the change-state screen; it reverts any edit that would go past the limit.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Java.Lang;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Newtonsoft.Json;
using FragmentManager = Android.App.FragmentManager;
using FileProvider = Android.Support.V4.Content.FileProvider;
using Android.Support.V4.Widget;
using JalvaNex.Libraries.Core.ViewModels;
using JalvaNex.Libraries.Droid.Mappings;
using JalvaNex.Libraries.Droid.Messages;
using Android.Text;


namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.entrance_host_content, addToBackStack: true)]
    [Android.Runtime.Register("pelvidor.mobile.application.droid.views.TaskNewView")]
    public class TaskNewView : PelviDorHostedFragmentView<TaskNewViewModel>, View.IOnClickListener, DatePickerDialog.IOnDateSetListener, TimePickerDialog.IOnTimeSetListener, NumberPicker.IOnValueChangeListener
    {
        private View _view;

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, PresentationContainer.Tasks.Context);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            var selectDateTimeText = _view.FindViewById<TextView>(Resource.Id.new_task_select_date_value_text_view);
            selectDateTimeText.SetOnClickListener(this);

            var selectTimeText = _view.FindViewById<TextView>(Resource.Id.new_task_select_time_value_text_view);
            selectTimeText.SetOnClickListener(this);

            var selectUserText = _view.FindViewById<TextView>(Resource.Id.new_task_select_user_value_text_view);
            selectUserText.SetOnClickListener(this);

            var messageBody = _view.FindViewById<EditText>(Resource.Id.new_task_message_body_value_text_view);
            if (messageBody != null)
            {
                var editorActionListener = new BodyTextWatcher
                {
                    CurrentEditText = messageBody
                };
                messageBody.AddTextChangedListener(editorActionListener);
            }
            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Focus goes to the description field each time the fragment resumes, if the layout
            // has that field.
            var descriptionWrapper = _view.FindViewById<Controls.Views.MultiAutoCompleteTextViewLayout>(Resource.Id.text_view_task_description);

            if (descriptionWrapper != null)
            {
                descriptionWrapper.RequestFocus();
            }
        }

        protected override bool OnBackPressed()
        {
            if (TypedViewModel != null)
            {
                TypedViewModel.BackCommand.Execute(null);
            }
            // Back is reported as handled even when there is no view model.
            return true;
        }

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.new_task_select_date_value_text_view)
            {
                // Android's pickers count months from 0 while DateTime counts from 1, so March (3)
                // is passed as 2.
                var dialog = new DatePickerDialog(Context, this, TypedViewModel.Date.Year, TypedViewModel.Date.Month - 1, TypedViewModel.Date.Day);
                dialog.DatePicker.CalendarViewShown = false;
                dialog.Show();

                // The buttons are relabelled only after Show, because an AlertDialog creates them
                // when it is shown; before that, GetButton returns null.
                dialog.GetButton((int)DialogButtonType.Positive).Text  = TypedViewModel.TextSource.GetText("Label_Button_Ok");
                dialog.GetButton((int)DialogButtonType.Negative).Text =  TypedViewModel.TextSource.GetText("Label_Button_Cancel");
            }
            else if (v.Id == Resource.Id.new_task_select_time_value_text_view)
            {
                // Opens in 24-hour mode at the view model's current hour and minute.
                var dialog = new TimePickerDialog(Context, this, TypedViewModel.Date.Hour, TypedViewModel.Date.Minute, true);
                dialog.Show();

                dialog.GetButton((int)DialogButtonType.Positive).Text = TypedViewModel.TextSource.GetText("Label_Button_Ok");
                dialog.GetButton((int)DialogButtonType.Negative).Text = TypedViewModel.TextSource.GetText("Label_Button_Cancel");
            }
            else if (v.Id == Resource.Id.new_task_select_user_value_text_view)
            {
                // Uses the same entry format as the change-state screen: five digits from index 5
                // of the username, zero-padded, then a dash and the names. The starting position
                // is the index of NewTaskUserID, or -1.
                var userList = TypedViewModel.Users.Select((a) => $"{Convert.ToInt32(a.Username.Substring(5, 5)):00000}-{a.Names}").ToList();

                var tupd = new TasksUserPickerDialogFragment(Context, 1, userList.Count(),
                 userList.IndexOf(TypedViewModel.NewTaskUserID), userList,
                    this, TypedViewModel.TextSource.GetText("Label_Button_Ok"), TypedViewModel.TextSource.GetText("Label_Button_Cancel"), TypedViewModel.TextSource.GetText("ConfigurationTypeEnum_MobileOperatorUser"));
                tupd.OnCreateDialog(new Bundle());
                tupd.Show(Activity.FragmentManager, "NumberPicker");
            }
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            if (TypedViewModel != null)
            {
                // Converts the 0-based month back, so 2 becomes March, and keeps the previous
                // hour, minute and second.
                TypedViewModel.Date = new DateTime(year, monthOfYear + 1, dayOfMonth, TypedViewModel.Date.Hour, TypedViewModel.Date.Minute, TypedViewModel.Date.Second);
            }
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            if (TypedViewModel != null)
            {
                // Keeps the date and replaces the time, resetting the seconds to 0.
                TypedViewModel.Date = new DateTime(TypedViewModel.Date.Year, TypedViewModel.Date.Month, TypedViewModel.Date.Day, hourOfDay, minute, 0);
            }
        }

        /// <summary>
        /// The picked value goes to SetTaskUserID as it is, with no lookup in the list here.
        /// </summary>
        public void OnValueChange(NumberPicker picker, int oldVal, int newVal) => TypedViewModel.SetTaskUserID(newVal);
    }

    /// <summary>
    /// Keeps an EditText at five lines or fewer by restoring the last accepted text whenever an
    /// edit makes it longer.
    /// </summary>
    public class BodyTextWatcher : Java.Lang.Object, ITextWatcher
    {
        /// <summary>
        /// Cursor position captured before each change, so the cursor can be put back after a
        /// revert.
        /// </summary>
        public int lastSpecialRequestsCursorPosition;
        public EditText CurrentEditText;
        /// <summary>
        /// The last text that fitted in five lines; it starts empty.
        /// </summary>
        private string specialRequests = string.Empty;

        public void AfterTextChanged(IEditable s)
        {
            // The watcher detaches while it edits, because SetText would otherwise call it again
            // and recurse.
            CurrentEditText.RemoveTextChangedListener(this);
            // For example, pressing Enter on the fifth line makes six lines, so the text and
            // cursor go back to how they were before that keystroke.
            if (CurrentEditText.LineCount > 5)
            {
                CurrentEditText.SetText(specialRequests.ToCharArray(), 0, specialRequests.Length);
                CurrentEditText.SetSelection(lastSpecialRequestsCursorPosition);
            }
            else
            {
                specialRequests = CurrentEditText.Text;
            }
            CurrentEditText.AddTextChangedListener(this);
        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
            lastSpecialRequestsCursorPosition = CurrentEditText.SelectionStart;
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {

        }
    }
}
