using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using JalvaNex.Libraries.Core.Messages.OneWay;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Core.ViewModels.ContextualMenu;
using JalvaNex.Libraries.Droid.Support.V7.Views;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Views;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;

namespace PelviDor.Mobile.Application.Droid.Views.Base
{
    /// <summary>
    /// A screen shown inside a host activity: what the host and the presenter read of it.
    /// </summary>
    public abstract class PelviDorHostedFragmentView : AppCompatFragmentBase
    {
        /// <summary>
        /// Whether the host's toolbar scrolls away with this screen's content.
        /// </summary>
        public virtual bool AnimateToolbar => false;

        /// <summary>
        /// Whether showing this screen replaces the host's current fragment even when it is of the
        /// same type.
        /// </summary>
        public virtual bool AlwaysReplaceFragment => false;

        /// <summary>
        /// When set, the child fragment shown inside this screen builds the options menu.
        /// </summary>
        protected bool DelegateContextOptionsToChild { get; set; }

        #region Menu handed on to the host

        /// <summary>
        /// Whether this screen hands its menu on: the host activity then builds it from this
        /// screen's view model.
        /// </summary>
        internal bool HandsMenuToHost => DelegateContextOptionsToChild;

        /// <summary>
        /// Whether this is the screen on top of the host (the newest shown): only its options are
        /// in the menu, as only it takes the back key.
        /// </summary>
        protected bool IsScreenOnTop => (Activity as Android.Support.V4.App.FragmentActivity)?.SupportFragmentManager.Fragments.LastOrDefault(f => f.IsVisible) == this;

        #endregion

        protected ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        /// <summary>
        /// Back pressed on this screen; true when handled here: the view model goes back as it
        /// allows (its OnBack asks or stays where the screen needs it), as its BackCommand does.
        /// </summary>
        protected virtual bool OnBackPressed()
        {
            if (ViewModel is JalvaNex.Libraries.Core.ViewModels.ViewModel viewModel)
            {
                if (viewModel.BackCommand.CanExecute(null))
                {
                    viewModel.BackCommand.Execute(null);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The host activity hands the back key to the screen on top first.
        /// </summary>
        internal bool PerformBackPressed() => OnBackPressed();

        /// <summary>
        /// The host's action button advances the screen the host hosts as its menu does: only while
        /// its view model offers its advance option, enabled.
        /// </summary>
        internal void TakeActionButton()
        {
            var activity = Activity;
            if (activity?.FindViewById<BindableFloatingActionButton>(Resource.Id.Drawer_BaseView_OptionsFloatingActionButton) is BindableFloatingActionButton button)
            {
                button.Command = new MvvmCross.Commands.MvxCommand(() =>
                {
                    // The screen the host hosts when the button is tapped.
                    if (!(((activity as IMvxView)?.ViewModel as HostViewModel)?.HostedViewModel is ContextualMenuViewModel viewModel))
                    {
                        return;
                    }

                    viewModel.UpdateAvailableContextCommands();
                    var advance = viewModel.AvailableContextCommands?.FirstOrDefault(o => o.Id == PelviDor.Mobile.Presentation.Logic.Common.Constants.MENUITEMID_ADVANCE);
                    if (advance != null && advance.IsActive && advance.IsEnabled && viewModel.ProcessOptionCommand.CanExecute(advance.Id))
                    {
                        viewModel.ProcessOptionCommand.Execute(advance.Id);
                    }
                });
            }
        }

        #region Messages and questions of the view model

        // The host activities leave the generic messages and questions to the screen they host,
        // which shows them in the host's dialogs.
        public override bool SubscribeGenericMessages => true;

        public override bool SubscribeGenericQuestionMessages => true;

        public override bool SubscribeQuestionWithCustomAnswerMessages => true;

        protected override string MessagesChannel => (ViewModel as PelviDorViewModel)?.ViewModelContext ?? base.MessagesChannel;

        /// <summary>
        /// Whether this is the newest hosted screen shown: of the screens that listen to a message,
        /// only it shows it, once.
        /// </summary>
        protected bool ShowsMessages => (Activity as Android.Support.V4.App.FragmentActivity)?.SupportFragmentManager.Fragments.OfType<PelviDorHostedFragmentView>().LastOrDefault(f => f.IsVisible) == this;

        protected override Task OnNotificationGenericMessageAsync(JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage message)
            => ShowsMessages ? base.OnNotificationGenericMessageAsync(message) : Task.CompletedTask;

        #endregion
    }

    /// <summary>
    /// A hosted screen of a view model: layout Fragment_ plus the class name, bound to the view
    /// model, which the host view model hosts while the screen is shown.
    /// </summary>
    public abstract class PelviDorHostedFragmentView<TViewModel> : PelviDorHostedFragmentView
        where TViewModel : PelviDorViewModel
    {
        /// <summary>
        /// Items of this screen's options go after the host activity's own.
        /// </summary>
        private const int FirstOptionItemId = 1000;

        private TViewModel _subscribedViewModel;

        /// <summary>
        /// Menu item id to option id of the options this screen added to the menu.
        /// </summary>
        private readonly Dictionary<int, string> _menuOptions = new Dictionary<int, string>();

        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }

        protected new TViewModel TypedViewModel => ViewModel;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.HasOptionsMenu = !DelegateContextOptionsToChild;

            base.OnCreateView(inflater, container, savedInstanceState);

            string layoutName = $"Fragment_{this.GetType().Name}";
            FieldInfo layoutId = typeof(Resource.Layout).GetField(layoutName);
            if (layoutId == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException(layoutName);
            }

            return this.BindingInflate((int)layoutId.GetRawConstantValue(), null);
        }

        public override void OnResume()
        {
            base.OnResume();

            if (TypedViewModel != null && _subscribedViewModel != TypedViewModel)
            {
                if (_subscribedViewModel != null)
                {
                    _subscribedViewModel.PropertyChanged -= OnPropertyChanged;
                }

                _subscribedViewModel = TypedViewModel;
                _subscribedViewModel.PropertyChanged += OnPropertyChanged;
            }

            // The host view model passes its commands and menu on to the screen it hosts.
            if ((Activity as IMvxView)?.ViewModel is HostViewModel host && TypedViewModel != null)
            {
                _ = host.OnHostedViewShownAsync(TypedViewModel);
            }

            HandViewModelToSimpleHost();
            TakeActionButton();
        }

        public override void OnDestroy()
        {
            HandHostToScreenBelow();

            if (_subscribedViewModel != null)
            {
                _subscribedViewModel.PropertyChanged -= OnPropertyChanged;
                _subscribedViewModel = null;
            }

            base.OnDestroy();
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            // The view model tells its views to build the menu again on its own channel.
            if (TypedViewModel != null)
            {
                SubscribeEvent<NotificationUpdateSimpleMenuMessage>(OnUpdateMenuAsync, TypedViewModel.ViewModelContext);
            }

            // Messages and questions come on the default channel too (the scans' on the details,
            // the services confirmation's questions), where the host activity leaves them to the
            // screen it hosts.
            if (MessagesChannel != JalvaNex.Plugins.Notification.Core.NotificationService.DefaultChannel)
            {
                SubscribeEvent<JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage>(OnNotificationGenericMessageAsync);
                SubscribeEvent<NotificationGenericQuestionMessage, NotificationGenericQuestionResult>(OnNotificationGenericQuestionMessageAsync);
                SubscribeEvent<NotificationQuestionWithCustomAnswerMessage, NotificationQuestionCustomAnswerResult>(OnNotificationQuestionWithCustomAnswerMessageAsync);
            }
        }

        private Task OnUpdateMenuAsync(NotificationUpdateSimpleMenuMessage message)
        {
            Activity?.RunOnUiThread(Activity.InvalidateOptionsMenu);
            return Task.CompletedTask;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            AddContextOptions(menu);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            AddContextOptions(menu);
            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            string optionId;
            lock (_menuOptions)
            {
                _menuOptions.TryGetValue(item.ItemId, out optionId);
            }

            if (optionId != null)
            {
                if (TypedViewModel != null && TypedViewModel.ProcessOptionCommand.CanExecute(optionId))
                {
                    TypedViewModel.ProcessOptionCommand.Execute(optionId);
                }

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Puts the active context options of the view model in the menu, in place of the ones
        /// added before; none when a child screen builds the menu.
        /// </summary>
        private void AddContextOptions(IMenu menu)
        {
            // The menu may be built again from any thread that tells the activity to.
            lock (_menuOptions)
            {
                foreach (var itemId in _menuOptions.Keys)
                {
                    menu.RemoveItem(itemId);
                }

                _menuOptions.Clear();
                if (DelegateContextOptionsToChild || !IsScreenOnTop || TypedViewModel?.AvailableContextCommands == null)
                {
                    return;
                }

                // The menu shows the options as they are now (what they depend on may have changed
                // since they were last updated).
                TypedViewModel.UpdateAvailableContextCommands();
                var nextItemId = FirstOptionItemId;
                foreach (var option in TypedViewModel.AvailableContextCommands.Where(o => o.IsActive))
                {
                    var item = menu.Add(0, nextItemId, 1, option.Text).SetEnabled(option.IsEnabled);
                    if (option.ImageId != null && Activity != null)
                    {
                        item.SetIcon(Resources.GetIdentifier(option.ImageId, "drawable", Activity.PackageName));
                    }

                    item.SetShowAsAction(option is OptionExtended extended && !extended.VisibleIfPossible ? ShowAsAction.Never : ShowAsAction.IfRoom);
                    _menuOptions.Add(nextItemId++, option.Id);
                }
            }
        }

        #region Back handed on by a simple host

        /// <summary>
        /// A simple host hands the back key to the view model it hosts: this screen's, while shown.
        /// </summary>
        private void HandViewModelToSimpleHost()
        {
            if ((Activity as IMvxView)?.ViewModel is ContextualMenuHostViewModel simpleHost && TypedViewModel != null)
            {
                simpleHost.HostedViewModel = TypedViewModel;
            }
        }

        /// <summary>
        /// When this screen goes while the host still hosts its view model, the host hosts the
        /// screen now on top instead (the one below, which is not shown again when it stayed in
        /// its own container).
        /// </summary>
        private void HandHostToScreenBelow()
        {
            if ((Activity as IMvxView)?.ViewModel is HostViewModel host && TypedViewModel != null && host.HostedViewModel == TypedViewModel
                && Activity is Android.Support.V4.App.FragmentActivity activity
                && activity.SupportFragmentManager.Fragments.LastOrDefault(f => f != this && f.IsVisible) is IMvxView below
                && below.ViewModel is PelviDorViewModel belowViewModel)
            {
                _ = host.OnHostedViewShownAsync(belowViewModel);
            }
        }

        #endregion

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual Task OnCancelAsync(NotificationCancelMessage msg)
        {
            if (msg.GotoMain)
            {
                TypedViewModel?.GoToMainCommand.Execute(null);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Lets the user pick one of the options; gives its index, or -1 when the dialog is cancelled.
        /// </summary>
        protected Task<int> ShowSimpleSelectionDialogAsync(string title, IList<string> options)
        {
            var selection = new TaskCompletionSource<int>();

            var builder = new AlertDialog.Builder(Activity);
            builder.SetTitle(title);
            builder.SetItems(options.ToArray(), (sender, args) => selection.TrySetResult(args.Which));
            builder.SetOnCancelListener(new DialogCancelListener(() => selection.TrySetResult(-1)));
            Activity.RunOnUiThread(() => builder.Show());

            return selection.Task;
        }

        private class DialogCancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
        {
            private readonly System.Action _onCancel;

            public DialogCancelListener(System.Action onCancel)
            {
                _onCancel = onCancel;
            }

            public void OnCancel(IDialogInterface dialog) => _onCancel();
        }
    }
}
