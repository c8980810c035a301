using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Messages.OneWay;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace JalvaNex.Libraries.Core.ViewModels
{
    /// <summary>
    /// Base of the view models: texts, notifications, navigation with a stack mode, busy work,
    /// subscriptions that end with the view, back and home commands, and the
    /// <see cref="Attributes.DependsOnAttribute"/> declared on its members.
    /// </summary>
    public abstract class ViewModel : MvxViewModel, IDisposable
    {
        #region Fields

        private readonly PropertyDependencyManager _dependencies;
        private readonly List<SubscriptionToken> _subscriptions = new List<SubscriptionToken>();
        private ITextLanguageBinder _textSource;
        private INotificationService _notificationManager;
        private IMvxNavigationService _navigationService;
        private IApplicationContextService _applicationContextService;
        private IMvxJsonConverter _jsonConverter;
        private bool _isBusy;
        private string _busyMessage;
        private int _busyCount;
        private bool _disposed;
        private string _pageTitle = string.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModel"/> class.
        /// </summary>
        protected ViewModel()
        {
            _dependencies = new PropertyDependencyManager(this, name => RaisePropertyChanged(name));
            BackCommand = new MvxCommand(OnBack);
            HomeCommand = new MvxCommand(OnHome);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Texts of the application.
        /// </summary>
        public ITextLanguageBinder TextSource => _textSource ?? (_textSource = Mvx.IoCProvider.Resolve<ITextLanguageBinder>());

        /// <summary>
        /// Notifications of the application.
        /// </summary>
        protected INotificationService NotificationManager => _notificationManager ?? (_notificationManager = Mvx.IoCProvider.Resolve<INotificationService>());

        /// <summary>
        /// Navigation between view models.
        /// </summary>
        protected IMvxNavigationService NavigationService => _navigationService ?? (_navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>());

        /// <summary>
        /// The application contexts of the view models shown.
        /// </summary>
        protected IApplicationContextService ApplicationContextService => _applicationContextService ?? (_applicationContextService = Mvx.IoCProvider.Resolve<IApplicationContextService>());

        /// <summary>
        /// Serializes and deserializes navigation data and saved state.
        /// </summary>
        protected IMvxJsonConverter JsonConverter => _jsonConverter ?? (_jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>());

        /// <summary>
        /// Title of the page the view model shows.
        /// </summary>
        public virtual string PageTitle
        {
            get => _pageTitle;
            protected set => SetProperty(ref _pageTitle, value);
        }

        /// <summary>
        /// Whether work started with <see cref="DoWorkAsync"/> is running.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            private set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Message shown while the view model is busy.
        /// </summary>
        public string BusyMessage
        {
            get => _busyMessage;
            private set => SetProperty(ref _busyMessage, value);
        }

        /// <summary>
        /// Whether the view of the view model is shown.
        /// </summary>
        public bool IsViewVisible { get; private set; }

        /// <summary>
        /// Goes back (see <see cref="OnBack"/>).
        /// </summary>
        public IMvxCommand BackCommand { get; }

        /// <summary>
        /// Goes home (see <see cref="OnHome"/>).
        /// </summary>
        public IMvxCommand HomeCommand { get; }

        #endregion

        #region Lifecycle

        /// <inheritdoc/>
        public override void ViewAppeared()
        {
            base.ViewAppeared();
            IsViewVisible = true;
            RunSafely(OnViewShownAsync(), nameof(OnViewShownAsync));
        }

        /// <inheritdoc/>
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            IsViewVisible = false;
            OnViewHidden();
        }

        /// <summary>
        /// When the view goes for good, the subscriptions end and the view model is disposed.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                UnsubscribeEvents();
                Dispose();
            }

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Runs each time the view has been shown.
        /// </summary>
        protected virtual Task OnViewShownAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs each time the view has been hidden.
        /// </summary>
        protected virtual void OnViewHidden()
        {
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Navigates to a view model.
        /// </summary>
        /// <typeparam name="TViewModel">The view model to show.</typeparam>
        /// <param name="mode">How the stack of views changes.</param>
        /// <param name="presentationBundle">Further presentation values.</param>
        /// <param name="cancellationToken">Cancels the navigation.</param>
        /// <returns>Whether the navigation took place.</returns>
        public Task<bool> NavigateAsync<TViewModel>(NavigationStackModeEnum mode = NavigationStackModeEnum.Add,
                                                    IMvxBundle presentationBundle = null,
                                                    CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : IMvxViewModel
        {
            return NavigationService.Navigate<TViewModel>(mode.ToPresentationBundle(presentationBundle), cancellationToken);
        }

        /// <summary>
        /// Navigates to a view model with a parameter.
        /// </summary>
        /// <typeparam name="TViewModel">The view model to show.</typeparam>
        /// <typeparam name="TParameter">Type of the parameter.</typeparam>
        /// <param name="parameter">The parameter the view model is prepared with.</param>
        /// <param name="mode">How the stack of views changes.</param>
        /// <param name="presentationBundle">Further presentation values.</param>
        /// <param name="cancellationToken">Cancels the navigation.</param>
        /// <returns>Whether the navigation took place.</returns>
        public Task<bool> NavigateAsync<TViewModel, TParameter>(TParameter parameter,
                                                                NavigationStackModeEnum mode = NavigationStackModeEnum.Add,
                                                                IMvxBundle presentationBundle = null,
                                                                CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : IMvxViewModel<TParameter>
        {
            return NavigationService.Navigate<TViewModel, TParameter>(parameter, mode.ToPresentationBundle(presentationBundle), cancellationToken);
        }

        /// <summary>
        /// Closes the view model.
        /// </summary>
        /// <returns>Whether it was closed.</returns>
        public Task<bool> CloseAsync()
        {
            return NavigationService.Close(this);
        }

        /// <summary>
        /// Closes a view model and removes its application context.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        protected void CloseAndRemoveContext(IMvxViewModel viewModel)
        {
            ApplicationContextService.RemoveContext(viewModel);
            RunSafely(NavigationService.Close(viewModel), nameof(CloseAndRemoveContext));
        }

        /// <summary>
        /// Goes back: closes the view model.
        /// </summary>
        protected virtual void OnBack()
        {
            RunSafely(CloseAsync(), nameof(OnBack));
        }

        /// <summary>
        /// Goes home: by default the same as going back.
        /// </summary>
        protected virtual void OnHome()
        {
            OnBack();
        }

        #endregion

        #region Work and messages

        /// <summary>
        /// Runs work while the view model shows it is busy. A failure is logged and shown to the
        /// user as an error notification instead of reaching the caller.
        /// </summary>
        /// <param name="work">The work.</param>
        /// <param name="busyMessage">Message shown while it runs.</param>
        /// <param name="showNetworkIndicator">Whether the busy state is shown.</param>
        /// <param name="forceAsyncExecution">Whether the work starts on a pool thread.</param>
        /// <param name="showBusyOnFront">Whether the busy state is shown in front of the view.</param>
        protected async Task DoWorkAsync(Func<Task> work, string busyMessage = null, bool showNetworkIndicator = true, bool forceAsyncExecution = false, bool showBusyOnFront = true)
        {
            if (work == null)
            {
                return;
            }

            // The busy state is shown only when neither the indicator nor the front display is
            // turned off.
            var isSilent = !showNetworkIndicator || !showBusyOnFront;
            StartWork(busyMessage, isSilent);
            try
            {
                if (forceAsyncExecution)
                {
                    await Task.Run(work).ConfigureAwait(true);
                }
                else
                {
                    await work().ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                Log(MvxLogLevel.Error, $"{GetType().Name}: work failed: {ex}");
                await PublishWorkErrorAsync(ex).ConfigureAwait(true);
            }
            finally
            {
                FinishWork(isSilent);
            }
        }

        /// <summary>
        /// Work starts: unless silent, the view model shows it is busy with the given message.
        /// </summary>
        /// <param name="message">Message shown while busy.</param>
        /// <param name="isSilent">Whether the work runs without showing it.</param>
        public virtual void StartWork(string message, bool isSilent = false)
        {
            if (isSilent)
            {
                return;
            }

            Interlocked.Increment(ref _busyCount);
            BusyMessage = message;
            IsBusy = true;
        }

        /// <summary>
        /// Work ends: once no shown work runs, the view model is no longer busy.
        /// </summary>
        /// <param name="isSilent">Whether the work ran without showing it.</param>
        public virtual void FinishWork(bool isSilent = false)
        {
            if (isSilent)
            {
                return;
            }

            if (Interlocked.Decrement(ref _busyCount) <= 0)
            {
                Interlocked.Exchange(ref _busyCount, 0);
                IsBusy = false;
                BusyMessage = null;
            }
        }

        /// <summary>
        /// Subscribes to a message for as long as the view model's view lives.
        /// </summary>
        /// <typeparam name="TMessage">Type of the message.</typeparam>
        /// <param name="handler">Handles the message.</param>
        /// <param name="context">Context the message is published in.</param>
        protected void SubscribeEvent<TMessage>(Func<TMessage, Task> handler, string context = "DEFAULT")
        {
            var token = NotificationManager.Subscribe(handler, context);
            lock (_subscriptions)
            {
                _subscriptions.Add(token);
            }
        }

        /// <summary>
        /// Ends the subscriptions made with <see cref="SubscribeEvent{TMessage}"/>.
        /// </summary>
        protected void UnsubscribeEvents()
        {
            SubscriptionToken[] tokens;
            lock (_subscriptions)
            {
                tokens = _subscriptions.ToArray();
                _subscriptions.Clear();
            }

            foreach (var token in tokens)
            {
                NotificationManager.Unsubscribe(token);
            }
        }

        /// <summary>
        /// Asks the host of the application to terminate it.
        /// </summary>
        public Task PublishTerminateApplicationNotificationAsync()
        {
            return NotificationManager.PublishAsync(new NotificationTerminateApplicationMessage(this));
        }

        /// <summary>
        /// Changes the language of the texts.
        /// </summary>
        /// <param name="newLanguage">The language.</param>
        /// <returns>Whether the language was changed.</returns>
        protected virtual bool ChangeTextSourceLanguage(string newLanguage)
        {
            return false;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Runs an action on the main thread.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="maskExceptions">Whether a failure of the action is logged and swallowed.</param>
        /// <param name="forceAsyncExecution">Whether the action is queued to run later instead of
        /// at once when the caller is already on the main thread.</param>
        protected void InvokeOnMainThread(Action action, bool maskExceptions = true, bool forceAsyncExecution = false)
        {
            if (forceAsyncExecution)
            {
                RunSafely(Task.Run(() => base.InvokeOnMainThread(action, maskExceptions)), nameof(InvokeOnMainThread));
                return;
            }

            base.InvokeOnMainThread(action, maskExceptions);
        }

        /// <summary>
        /// Follows again the objects that dotted dependencies ("Parent.Name") start from.
        /// </summary>
        protected void RefreshDependencySources()
        {
            _dependencies.RefreshSources();
        }

        /// <summary>
        /// Writes to the log of the application.
        /// </summary>
        /// <param name="level">Level of the entry.</param>
        /// <param name="message">The entry.</param>
        protected void Log(MvxLogLevel level, string message)
        {
            if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<IMvxLogProvider>(out var provider))
            {
                provider.GetLogFor(GetType()).Log(level, () => message);
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases the managed resources the view model holds.
        /// </summary>
        protected virtual void DisposeManagedResources()
        {
        }

        /// <summary>
        /// Releases the view model's resources.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                DisposeManagedResources();
            }

            _disposed = true;
        }

        /// <summary>
        /// Releases the view model's resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Private methods

        private Task PublishWorkErrorAsync(Exception ex)
        {
            try
            {
                return NotificationManager.PublishAsync(
                    new Plugins.Notification.Messages.OneWay.NotificationGenericMessage(
                        this, ex.Message, Plugins.Notification.Messages.NotificationModeEnum.Persistent, Plugins.Notification.Messages.NotificationSeverityEnum.Error));
            }
            catch (Exception publishError)
            {
                Log(MvxLogLevel.Error, $"{GetType().Name}: the error could not be shown: {publishError.Message}");
                return Task.CompletedTask;
            }
        }

        private void RunSafely(Task task, string name)
        {
            task?.ContinueWith(t => Log(MvxLogLevel.Error, $"{GetType().Name}.{name} failed: {t.Exception}"), TaskContinuationOptions.OnlyOnFaulted);
        }

        #endregion
    }
}
