// JalvaNex.Libraries.Droid, written for this project from its callers: the base of the apps'
// AppCompat activities. It lays out the page by naming convention ("Page_" + class name), keeps
// the toolbar, and, while the activity is on top, shows the messages the view models publish
// through the notification service (message boxes, questions, custom answers, terminate).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalvaNex.Libraries.Core.Messages.OneWay;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using MvvmCross;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using CoreViewModel = JalvaNex.Libraries.Core.ViewModels.ViewModel;

namespace JalvaNex.Libraries.Droid.Support.V7.Views
{
    /// <summary>
    /// Activities derive from this with their view model type, and the lifecycle drives the rest:
    /// OnCreate lays out the page and toolbar, OnResume subscribes to notification messages and
    /// starts watching the busy state, and OnPause undoes both. Between a pause and the next resume
    /// no message handler is registered.
    /// </summary>
    public abstract class AppCompatActivityBase<TViewModel> : MvxAppCompatActivity<TViewModel>, INotificationDialogsHost
        where TViewModel : class, IMvxViewModel
    {
        #region Fields

        /// <summary>
        /// Tokens returned by SubscribeEvent. UnsubscribeMessageEvents releases them all and clears
        /// the list, so the list is empty while the activity is paused.
        /// </summary>
        private readonly List<SubscriptionToken> _subscriptions = new List<SubscriptionToken>();
        /// <summary>
        /// Null when no busy dialog is shown. UpdateBusy relies on this to choose between creating,
        /// updating and dismissing the dialog.
        /// </summary>
        private Android.App.AlertDialog _busyDialog;
        /// <summary>
        /// Keeps the exact instance that was hooked, so StopWatchingBusy unhooks that instance even
        /// if ViewModel has changed since.
        /// </summary>
        private INotifyPropertyChanged _busySource;

        #endregion

        #region Constructors

        protected AppCompatActivityBase()
        {
        }

        /// <summary>
        /// Used by the Android runtime when it wraps an existing Java instance of the activity.
        /// </summary>
        protected AppCompatActivityBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion

        #region Properties

        /// <summary>The view model as its own type.</summary>
        protected TViewModel TypedViewModel => ViewModel;

        /// <summary>
        /// Returns the same object as TypedViewModel.
        /// </summary>
        protected TViewModel MyViewModel => ViewModel;

        /// <summary>
        /// Null when no layout was set, or when the layout has no view with the id "toolbar".
        /// </summary>
        public Android.Support.V7.Widget.Toolbar Toolbar { get; protected set; }

        /// <summary>
        /// Read only in InitializeBaseToolbar, so overriding it to true makes the toolbar hide on
        /// scroll from the start.
        /// </summary>
        protected virtual bool AnimateToolbar => false;

        /// <summary>
        /// These flags, and the ones below, are read on every resume. An override that returns
        /// false leaves that message type to whichever activity does subscribe.
        /// </summary>
        public virtual bool SubscribeGenericMessages => true;

        public virtual bool SubscribeGenericQuestionMessages => true;

        public virtual bool SubscribeQuestionWithCustomAnswerMessages => true;

        public virtual bool SubscribeTerminateApplicationMessage => true;

        public virtual bool SubscribeBusyNotifications => true;

        protected INotificationService NotificationService => Mvx.IoCProvider.Resolve<INotificationService>();

        #endregion

        #region Lifecycle

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The page layout is inflated only after base.OnCreate has run.
            GetAndSetBaseView();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Mvx.IoCProvider is null before the framework is set up. Without this check, an app
            // that has no notification service registered could not resume.
            if (Mvx.IoCProvider != null && Mvx.IoCProvider.CanResolve<INotificationService>())
            {
                SubscribeMessageEvents();
            }

            if (SubscribeBusyNotifications)
            {
                WatchBusy();
            }
        }

        protected override void OnPause()
        {
            // Handlers are removed before base.OnPause, so only the activity on top shows
            // messages; the next activity subscribes in its own OnResume.
            UnsubscribeMessageEvents();
            StopWatchingBusy();
            base.OnPause();
        }

        #endregion

        #region Layout

        /// <summary>Sets the page layout as content (the layout named "Page_" + the class name).</summary>
        protected virtual void GetAndSetBaseView()
        {
            var layoutId = GetBasePageNameResourceId();
            // 0 means there is no "Page_" field for this class. Nothing is set in that case, not
            // even the toolbar, so the subclass must call SetContentView and InitializeBaseToolbar
            // itself.
            if (layoutId == 0)
            {
                return;
            }

            SetContentView(layoutId);
            InitializeBaseToolbar();
        }

        protected void InitializeBaseToolbar()
        {
            // The id is looked up by name in the app's package; 0 means the app defines no
            // "toolbar" id.
            var toolbarId = Resources.GetIdentifier("toolbar", "id", PackageName);
            Toolbar = toolbarId == 0 ? null : FindViewById<Android.Support.V7.Widget.Toolbar>(toolbarId);
            if (Toolbar != null)
            {
                SetSupportActionBar(Toolbar);
                SetToolbarAnimation(AnimateToolbar);
            }
        }

        /// <summary>The layout id of this page, 0 when the app has none.</summary>
        protected int GetBasePageNameResourceId()
        {
            var field = GetPageViewFieldInfo("Page_" + PageName);
            // A missing field leaves value null, and the method then returns 0.
            var value = field?.GetRawConstantValue() ?? field?.GetValue(null);
            // A value that is not an int also gives 0, which callers treat as "no layout".
            return value is int id ? id : 0;
        }

        private string PageName
        {
            get
            {
                var name = GetType().Name;
                // Generic types carry a backtick suffix in their name, e.g. "DetailActivity`1"
                // gives "DetailActivity", so the layout looked up is "Page_DetailActivity".
                var tick = name.IndexOf('`');
                return tick < 0 ? name : name.Substring(0, tick);
            }
        }

        /// <summary>The field of the app's Resource.Layout class that holds a page's layout id.</summary>
        protected virtual FieldInfo GetPageViewFieldInfo(string pageName)
        {
            // The MvvmCross finder returns the app's Resource class. A null class or a missing
            // nested Layout class gives null.
            var resourceType = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.Binding.ResourceHelpers.IMvxAppResourceTypeFinder>().Find();
            return resourceType?.GetNestedType("Layout")?.GetField(pageName);
        }

        /// <summary>The drawable id of an option's image.</summary>
        protected virtual int GetResourceIdFromImageId(string imageId)
        {
            // Returns 0 for a null or empty id, and, from GetIdentifier, when no drawable has that
            // name.
            return string.IsNullOrEmpty(imageId) ? 0 : Resources.GetIdentifier(imageId, "drawable", PackageName);
        }

        /// <summary>Scroll flags of the toolbar: it hides on scroll when animated.</summary>
        protected virtual void SetToolbarAnimation(bool animate)
        {
            // Flags apply only when the toolbar sits in an AppBarLayout; otherwise its layout
            // params are of another type and nothing changes.
            if (Toolbar?.LayoutParameters is Android.Support.Design.Widget.AppBarLayout.LayoutParams layoutParams)
            {
                // Scroll plus EnterAlways hides the toolbar as the content scrolls up and brings
                // it back on any downward scroll; 0 keeps it pinned.
                layoutParams.ScrollFlags = animate
                    ? Android.Support.Design.Widget.AppBarLayout.LayoutParams.ScrollFlagScroll | Android.Support.Design.Widget.AppBarLayout.LayoutParams.ScrollFlagEnterAlways
                    : 0;
            }
        }

        #endregion

        #region Messages

        /// <summary>Subscribes to the messages this activity shows while it is on top.</summary>
        protected virtual void SubscribeMessageEvents()
        {
            if (SubscribeGenericMessages)
            {
                SubscribeEvent<NotificationGenericMessage>(OnNotificationGenericMessageAsync);
            }

            if (SubscribeGenericQuestionMessages)
            {
                SubscribeEvent<NotificationGenericQuestionMessage, NotificationGenericQuestionResult>(OnNotificationGenericQuestionMessageAsync);
            }

            if (SubscribeQuestionWithCustomAnswerMessages)
            {
                SubscribeEvent<NotificationQuestionWithCustomAnswerMessage, NotificationQuestionCustomAnswerResult>(OnNotificationQuestionWithCustomAnswerMessageAsync);
            }

            if (SubscribeTerminateApplicationMessage)
            {
                SubscribeEvent<NotificationTerminateApplicationMessage>(OnNotificationTerminateApplicationMessageAsync);
            }
        }

        /// <summary>Subscribes a handler of a message on a channel until the view is paused.</summary>
        protected void SubscribeEvent<TMessage>(Func<TMessage, Task> handler, string channel = JalvaNex.Plugins.Notification.Core.NotificationService.DefaultChannel)
        {
            // Storing the token ties the subscription to this activity's resumed period.
            // Subscriptions made on the service directly are not released on pause.
            _subscriptions.Add(NotificationService.Subscribe(handler, channel));
        }

        /// <summary>Subscribes a handler that answers a message on a channel until the view is paused.</summary>
        protected void SubscribeEvent<TMessage, TResult>(Func<TMessage, Task<TResult>> handler, string channel = JalvaNex.Plugins.Notification.Core.NotificationService.DefaultChannel)
        {
            _subscriptions.Add(NotificationService.Subscribe(handler, channel));
        }

        protected virtual void UnsubscribeMessageEvents()
        {
            if (_subscriptions.Count == 0)
            {
                return;
            }

            var service = NotificationService;
            foreach (var token in _subscriptions)
            {
                service.Unsubscribe(token);
            }

            _subscriptions.Clear();
        }

        protected virtual Task OnNotificationGenericMessageAsync(NotificationGenericMessage message)
        {
            // A SnackBar request is also shown as a long toast. The returned task is already
            // complete, whereas a message box completes only when it is closed.
            if (message.Mode == NotificationModeEnum.Toast || message.Mode == NotificationModeEnum.SnackBar)
            {
                RunOnUiThread(() => ShowToast(message.Message, ToastLength.Long));
                return Task.CompletedTask;
            }

            return ShowMessageBoxAsync(message.Message, message.Severity);
        }

        protected virtual async Task<NotificationGenericQuestionResult> OnNotificationGenericQuestionMessageAsync(NotificationGenericQuestionMessage message)
        {
            // The first text labels the positive button and the second the negative one.
            var texts = AnswerTexts(message.PossibleAnswers);
            // The title is empty, and cancelling the dialog counts as No.
            var yes = await ShowGenericQuestionDialogAsync(string.Empty, message.Question, texts[0], texts[1]);
            return new NotificationGenericQuestionResult(yes ? NotificationTwoWayAnswersEnum.Yes : NotificationTwoWayAnswersEnum.No);
        }

        protected virtual Task<NotificationQuestionCustomAnswerResult> OnNotificationQuestionWithCustomAnswerMessageAsync(NotificationQuestionWithCustomAnswerMessage message)
        {
            var completion = new TaskCompletionSource<NotificationQuestionCustomAnswerResult>();
            // A null list shows a dialog with no items, which can only be cancelled.
            var answers = message.PossibleAnswers ?? new List<string>();
            RunOnUiThread(() =>
            {
                var builder = CreateSimpleSelectionDialog(message.Question);
                // The result carries the chosen text and its index, e.g. answers ["Red", "Blue"]
                // and a tap on Blue give ("Blue", 1).
                builder.SetItems(answers.ToArray(), (sender, args) => completion.TrySetResult(new NotificationQuestionCustomAnswerResult(answers[args.Which], args.Which)));
                // Back or an outside touch gives (null, -1). TrySetResult ignores any second
                // completion.
                builder.SetOnCancelListener(new CancelListener(() => completion.TrySetResult(new NotificationQuestionCustomAnswerResult(null, -1))));
                builder.Show();
            });
            return completion.Task;
        }

        /// <summary>The app is closed: this activity and the ones below it finish.</summary>
        protected virtual Task OnNotificationTerminateApplicationMessageAsync(NotificationTerminateApplicationMessage message)
        {
            // FinishAffinity closes this activity and the ones below it in the same task; the
            // returned task completes before the finishing runs.
            RunOnUiThread(FinishAffinity);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The explicit interface members route to the same handlers, so a direct call and a
        /// published message show the same dialog.
        /// </summary>
        Task INotificationDialogsHost.ShowNotificationAsync(NotificationGenericMessage message) => OnNotificationGenericMessageAsync(message);

        Task<NotificationGenericQuestionResult> INotificationDialogsHost.AskQuestionAsync(NotificationGenericQuestionMessage message) => OnNotificationGenericQuestionMessageAsync(message);

        Task<NotificationQuestionCustomAnswerResult> INotificationDialogsHost.AskQuestionWithCustomAnswerAsync(NotificationQuestionWithCustomAnswerMessage message) => OnNotificationQuestionWithCustomAnswerMessageAsync(message);

        private string[] AnswerTexts(NotificationTwoWayAnswersGroupEnum answers)
        {
            switch (answers)
            {
                case NotificationTwoWayAnswersGroupEnum.OkCancel:
                    // E.g. OkCancel labels the buttons "OK" and "Cancel"; a positive tap still
                    // maps to Yes.
                    return new[] { "OK", "Cancel" };
                default:
                    // Every other group, YesNo included, gets "Yes" and "No".
                    return new[] { "Yes", "No" };
            }
        }

        #endregion

        #region Dialogs

        protected virtual AlertDialog.Builder CreateSimpleSelectionDialog(string title)
        {
            return new AlertDialog.Builder(this).SetTitle(title);
        }

        protected virtual AlertDialog.Builder CreateGenericQuestionDialog(string title, string message)
        {
            return new AlertDialog.Builder(this).SetTitle(title).SetMessage(message);
        }

        protected virtual AlertDialog.Builder CreateMessageBox(string message, NotificationSeverityEnum severity)
        {
            // The base builder shows only the message; the severity reaches overrides unchanged.
            return new AlertDialog.Builder(this).SetMessage(message);
        }

        /// <summary>Asks a yes/no question; true when the first (positive) answer is chosen.</summary>
        public Task<bool> ShowGenericQuestionDialogAsync(string title, string message, string positiveText, string negativeText)
        {
            // Only the dialog's callbacks complete this task, so the awaiting caller waits until
            // the user acts.
            var completion = new TaskCompletionSource<bool>();
            RunOnUiThread(() =>
            {
                var builder = CreateGenericQuestionDialog(title, message);
                // TrySetResult lets the first answer win, so a later cancel callback cannot throw.
                builder.SetPositiveButton(positiveText, (sender, args) => completion.TrySetResult(true));
                builder.SetNegativeButton(negativeText, (sender, args) => completion.TrySetResult(false));
                // Back or an outside touch counts as the negative answer.
                builder.SetOnCancelListener(new CancelListener(() => completion.TrySetResult(false)));
                builder.Show();
            });
            return completion.Task;
        }

        /// <summary>Shows a message; completes when the user closes it.</summary>
        public Task ShowMessageBoxAsync(string message, NotificationSeverityEnum severity)
        {
            var completion = new TaskCompletionSource<bool>();
            RunOnUiThread(() =>
            {
                var builder = CreateMessageBox(message, severity);
                builder.SetPositiveButton("OK", (sender, args) => completion.TrySetResult(true));
                // OK and cancel both complete the task, so callers only learn that the box was
                // closed.
                builder.SetOnCancelListener(new CancelListener(() => completion.TrySetResult(true)));
                builder.Show();
            });
            return completion.Task;
        }

        public void ShowToast(string text, ToastLength length)
        {
            // Must run on the UI thread; the message handler wraps its call in RunOnUiThread.
            Toast.MakeText(this, text, length).Show();
        }

        /// <summary>
        /// Android accepts a Java listener interface only from a Java.Lang.Object subclass, so the
        /// cancel lambda is wrapped here.
        /// </summary>
        private sealed class CancelListener : Java.Lang.Object, Android.Content.IDialogInterfaceOnCancelListener
        {
            private readonly Action _onCancel;

            public CancelListener(Action onCancel)
            {
                _onCancel = onCancel;
            }

            public void OnCancel(Android.Content.IDialogInterface dialog) => _onCancel();
        }

        #endregion

        #region Busy

        private void WatchBusy()
        {
            _busySource = ViewModel as INotifyPropertyChanged;
            if (_busySource != null)
            {
                _busySource.PropertyChanged += OnViewModelPropertyChanged;
                // The immediate update shows the dialog when the view model is already busy at
                // resume.
                UpdateBusy();
            }
        }

        private void StopWatchingBusy()
        {
            if (_busySource != null)
            {
                _busySource.PropertyChanged -= OnViewModelPropertyChanged;
                _busySource = null;
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the property names are compared; other changes are ignored. The event may be
            // raised off the UI thread, so the update is marshalled.
            if (e.PropertyName == nameof(CoreViewModel.IsBusy) || e.PropertyName == nameof(CoreViewModel.BusyMessage))
            {
                RunOnUiThread(UpdateBusy);
            }
        }

        /// <summary>A dialog with the busy message while the view model is busy.</summary>
        private void UpdateBusy()
        {
            // A view model that is not a CoreViewModel counts as not busy, so any open dialog is
            // dismissed.
            var viewModel = ViewModel as CoreViewModel;
            if (viewModel != null && viewModel.IsBusy)
            {
                if (_busyDialog == null)
                {
                    // The dialog is not cancelable, so Back cannot close it while work runs. A
                    // null message is shown as empty text.
                    _busyDialog = new AlertDialog.Builder(this).SetCancelable(false).SetMessage(viewModel.BusyMessage ?? string.Empty).Create();
                    _busyDialog.Show();
                }
                else
                {
                    // While the view model stays busy, the same dialog is reused and only its text
                    // changes.
                    _busyDialog.SetMessage(viewModel.BusyMessage ?? string.Empty);
                }
            }
            else if (_busyDialog != null)
            {
                _busyDialog.Dismiss();
                _busyDialog = null;
            }
        }

        #endregion
    }
}
