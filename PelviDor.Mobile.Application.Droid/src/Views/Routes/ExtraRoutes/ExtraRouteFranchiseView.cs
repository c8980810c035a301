/*
 * Fragment for the extra-route franchise form. One time picker serves two targets. A tap on the
 * timeEdit field edits the view model's own time. A NotificationShowExtraRouteTimePickerMessage
 * edits the time of the NewPlatform it carries. The click handler and the message handler each set
 * _isNewPlatform before opening the dialog, and OnTimeSet reads that flag to decide where the
 * chosen hour and minute go. The fragment is both the click listener for timeEdit and the time-set
 * listener of every picker it opens.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalvaNex.Core.Models;
using JalvaNex.Libraries.Core.ViewModels;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Routes;
using PelviDor.Mobile.Application.Core.ViewModels;
using PelviDor.Mobile.Application.Core.ViewModels.Routes.ExtraRoutes;
using PelviDor.Mobile.Application.Droid.Controls.Utilities;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.Droid.Controls;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Plugins.Date.Interfaces;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
namespace PelviDor.Mobile.Application.Droid.Views.Routes.ExtraRoutes
{
    [Register("pelvidor.mobile.application.droid.views.extraroutes.ExtraRouteFranchiseView")]
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.contentFrame, addToBackStack: true)]
    public class ExtraRouteFranchiseView : PelviDorHostedFragmentView<ExtraRouteFranchiseViewModel>, Android.Views.View.IOnClickListener, Android.App.TimePickerDialog.IOnTimeSetListener
    {
        /// <summary>
        /// True after a message opened the picker and false after any click. OnTimeSet reads it, so
        /// the dialog opened last decides the target.
        /// </summary>
        private bool _isNewPlatform;
        /// <summary>
        /// Read only while _isNewPlatform is true, and passed back to the view model along with the
        /// chosen time.
        /// </summary>
        private NewPlatform _currentNewPlatform;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Set on the hosting activity's window, so the keyboard pans the content instead of
            // resizing it while this form is shown.
            Activity.Window.SetSoftInputMode(SoftInput.AdjustPan);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // Routes taps on the time field to OnClick; skipped if the base class returned no
            // view.
            if (view != null)
                view.FindViewById<TextView>(Resource.Id.timeEdit).SetOnClickListener(this);

            return view;
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            // Adds the time picker request message to the subscriptions the base class already
            // makes.
            base.SubscribeEvent<NotificationShowExtraRouteTimePickerMessage>(OnShowExtraRouteTimePickerAsync);
        }

        private Task OnShowExtraRouteTimePickerAsync(NotificationShowExtraRouteTimePickerMessage obj)
        {
            var fragment = this;
            // Stored before the dialog opens so OnTimeSet, which runs later, knows to update this
            // platform rather than the view model's own time.
            _isNewPlatform = true;
            _currentNewPlatform = obj.CurrentPlatform;
            var oldTime = obj.CurrentPlatform.Time;
            // Starts at the platform's current time in 24-hour mode; a platform at 14:05 opens
            // with hour 14 and minute 5 selected.
            var timePickerDialog = new TimePickerDialog(fragment.Context, fragment, oldTime.Hour, oldTime.Minute, true);
            // Shown before the captions are set, because the dialog's buttons exist only once it
            // has been shown.
            timePickerDialog.Show();

            ((TextView)timePickerDialog.GetButton((int)DialogButtonType.Positive)).Text = ViewModel.TextSource.GetText("Label_Button_Ok");
            ((TextView)timePickerDialog.GetButton((int)DialogButtonType.Negative)).Text = ViewModel.TextSource.GetText("Label_Button_Cancel");
            // The work is synchronous, so an already completed task satisfies the subscription's
            // handler type.
            return Task.FromResult(true);
        }

        /// <summary>
        ///     The on click callback of a view that presents a time picker to modify the time of the platform
        /// </summary>
        /// <param name="v">View</param>
        public void OnClick(View v)
        {
            // Reset for every clicked view, even one that opens no picker, so a later OnTimeSet
            // targets the view model's own time.
            _isNewPlatform = false;
            if (v.Id == Resource.Id.timeEdit)
            {
                // Starts at the view model's own Time, in 24-hour mode.
                var timePickerDialog = new TimePickerDialog(Context, this, ViewModel.Time.Hour, ViewModel.Time.Minute, true);
                timePickerDialog.Show();

                ((TextView)timePickerDialog.GetButton((int)DialogButtonType.Positive)).Text = ViewModel.TextSource.GetText("Label_Button_Ok");
                ((TextView)timePickerDialog.GetButton((int)DialogButtonType.Negative)).Text = ViewModel.TextSource.GetText("Label_Button_Cancel");
            }
        }

        /// <summary>
        ///     Sets the selected time on the current platform or on the new platform
        /// </summary>
        /// <param name="view">TimePicker</param>
        /// <param name="hourOfDay">Hour</param>
        /// <param name="minute">Minute</param>
        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // A time chosen after the ViewModel is gone is ignored.
            if (ViewModel != null)
            {
                if (!_isNewPlatform)
                {
                    // The chosen time goes to the view model's own platform time.
                    ViewModel.SetCurrentUserPlatformTime(hourOfDay, minute);
                }
                else
                {
                    // The chosen time goes to the platform captured from the last message.
                    ViewModel.SetNewPlatformTime(hourOfDay, minute, _currentNewPlatform);
                }
            }
        }
    }
}
