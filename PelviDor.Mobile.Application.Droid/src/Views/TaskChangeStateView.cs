/*
 * A fragment for changing a task's state, hosted in the host view model's content area. On
 * creation it caps the comments box at five lines through BodyTextWatcher and makes the
 * select-user text open a number-picker dialog of formatted users. The picker reports back through
 * OnValueChange, which hands the value to the view model. Back presses go to the view model, and
 * cancel notifications in the tasks context go to the base.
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
using Newtonsoft.Json;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using FragmentManager = Android.App.FragmentManager;
using FileProvider = Android.Support.V4.Content.FileProvider;
using Android.Support.V4.Widget;
using JalvaNex.Libraries.Core.ViewModels;
using JalvaNex.Libraries.Droid.Mappings;
using JalvaNex.Libraries.Droid.Messages;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.entrance_host_content, addToBackStack: true)]
    [Android.Runtime.Register("pelvidor.mobile.application.droid.views.TaskChangeStateView")]
    public class TaskChangeStateView : PelviDorHostedFragmentView<TaskChangeStateViewModel>, View.IOnClickListener, NumberPicker.IOnValueChangeListener
    {
        private View _view;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            var selectUserText = _view.FindViewById<TextView>(Resource.Id.task_change_state_select_user_value_text_view);
            // This fragment is its own click listener, and OnClick tells views apart by their id.
            selectUserText.SetOnClickListener(this);

            var commentsBody = _view.FindViewById<EditText>(Resource.Id.task_change_state_comments_value_text_view);
            if (commentsBody != null)
            {
                var editorActionListener = new BodyTextWatcher
                {
                    CurrentEditText = commentsBody
                };
                commentsBody.AddTextChangedListener(editorActionListener);
            }
            return _view;
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, PresentationContainer.Tasks.Context);
        }

        protected override bool OnBackPressed()
        {
            if (TypedViewModel != null)
            {
                TypedViewModel.BackCommand.Execute(null);
            }
            // Back is always reported as handled, even without a view model, in which case nothing
            // else happens.
            return true;
        }

        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.task_change_state_select_user_value_text_view)
            {
                // Each entry is the five characters from index 5 of the username, read as a number
                // and zero-padded to five digits, then a dash and the names; for example,
                // ABCDE00042 with names X gives 00042-X. A username shorter than ten characters,
                // or one that is not numeric there, throws.
                var userList = TypedViewModel.Users.Select((a) => $"{Convert.ToInt32(a.Username.Substring(5, 5)):00000}-{a.Names}").ToList();

                // The current position is the index of the entry that equals TaskUserID, or -1 if
                // there is none; this view is passed in as the value-change listener.
                var tupd = new TasksUserPickerDialogFragment(Context, 1, userList.Count(),
                 userList.IndexOf(TypedViewModel.TaskUserID), userList,
                    this, TypedViewModel.TextSource.GetText("Label_Button_Ok"), TypedViewModel.TextSource.GetText("Label_Button_Cancel"), TypedViewModel.TextSource.GetText("ConfigurationTypeEnum_MobileOperatorUser"));
                // The dialog is built explicitly with an empty bundle before Show puts it on the
                // activity's framework fragment manager under the NumberPicker tag.
                tupd.OnCreateDialog(new Bundle());
                tupd.Show(Activity.FragmentManager, "NumberPicker");
            }            
        }

        public void OnValueChange(NumberPicker picker, int oldVal, int newVal) => TypedViewModel.SetTaskUserID(newVal);
    }
}
