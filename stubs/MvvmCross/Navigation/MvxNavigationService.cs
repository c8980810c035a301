// Replacement for MvvmCross written for this project: navigation between view models through the
// view dispatcher / presenter seam.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Navigation
{
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly ConditionalWeakTable<IMvxViewModel, TaskCompletionSource<object>> _tcsResults =
            new ConditionalWeakTable<IMvxViewModel, TaskCompletionSource<object>>();

        private IMvxViewDispatcher _viewDispatcher;
        private IMvxViewModelLoader _viewModelLoader;

        public MvxNavigationService(IMvxViewModelLoader viewModelLoader = null, IMvxViewDispatcher viewDispatcher = null)
        {
            _viewModelLoader = viewModelLoader;
            _viewDispatcher = viewDispatcher;
        }

        /// <summary>
        /// The dispatcher given, else the registered <see cref="IMvxViewDispatcher"/> (resolved on
        /// first use, as the platform registers it after this service).
        /// </summary>
        public IMvxViewDispatcher ViewDispatcher
        {
            get => _viewDispatcher ?? (_viewDispatcher = Mvx.IoCProvider.Resolve<IMvxViewDispatcher>());
            set => _viewDispatcher = value;
        }

        protected IMvxViewModelLoader ViewModelLoader
        {
            get => _viewModelLoader ?? (_viewModelLoader = Mvx.IoCProvider.Resolve<IMvxViewModelLoader>());
            set => _viewModelLoader = value;
        }

        #region Events

        public event BeforeNavigateEventHandler WillNavigate;

        public event AfterNavigateEventHandler DidNavigate;

        public event BeforeCloseEventHandler WillClose;

        public event AfterCloseEventHandler DidClose;

        public event BeforeChangePresentationEventHandler WillChangePresentation;

        public event AfterChangePresentationEventHandler DidChangePresentation;

        protected virtual void OnWillNavigate(object sender, IMvxNavigateEventArgs e) => WillNavigate?.Invoke(sender, e);

        protected virtual void OnDidNavigate(object sender, IMvxNavigateEventArgs e) => DidNavigate?.Invoke(sender, e);

        protected virtual void OnWillClose(object sender, IMvxNavigateEventArgs e) => WillClose?.Invoke(sender, e);

        protected virtual void OnDidClose(object sender, IMvxNavigateEventArgs e) => DidClose?.Invoke(sender, e);

        protected virtual void OnWillChangePresentation(object sender, ChangePresentationEventArgs e) => WillChangePresentation?.Invoke(sender, e);

        protected virtual void OnDidChangePresentation(object sender, ChangePresentationEventArgs e) => DidChangePresentation?.Invoke(sender, e);

        #endregion

        #region Core

        /// <summary>
        /// Builds (or takes) the view model and runs its lifecycle up to Initialize, in a request
        /// that carries the instance.
        /// </summary>
        protected virtual MvxViewModelInstanceRequest CreateRequest(Type viewModelType, IMvxBundle presentationBundle, IMvxNavigateEventArgs args)
        {
            var request = new MvxViewModelInstanceRequest(viewModelType)
            {
                PresentationValues = presentationBundle?.Data
            };
            request.ViewModelInstance = ViewModelLoader.LoadViewModel(request, null, args);
            return request;
        }

        protected virtual MvxViewModelInstanceRequest CreateRequest<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle, IMvxNavigateEventArgs args)
        {
            var request = new MvxViewModelInstanceRequest(viewModelType)
            {
                PresentationValues = presentationBundle?.Data
            };
            request.ViewModelInstance = ViewModelLoader.LoadViewModel(request, param, null, args);
            return request;
        }

        protected virtual MvxViewModelInstanceRequest CreateRequest(IMvxViewModel viewModel, IMvxBundle presentationBundle, IMvxNavigateEventArgs args)
        {
            var request = new MvxViewModelInstanceRequest(viewModel)
            {
                PresentationValues = presentationBundle?.Data
            };
            ViewModelLoader.ReloadViewModel(viewModel, request, null, args);
            return request;
        }

        protected virtual MvxViewModelInstanceRequest CreateRequest<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle, IMvxNavigateEventArgs args)
        {
            var request = new MvxViewModelInstanceRequest(viewModel)
            {
                PresentationValues = presentationBundle?.Data
            };
            ViewModelLoader.ReloadViewModel(viewModel, param, request, null, args);
            return request;
        }

        /// <summary>
        /// Shows the request's view model, then waits for its Initialize (a fault of Initialize
        /// reaches the caller).
        /// </summary>
        protected virtual async Task<bool> Navigate(MvxViewModelRequest request, IMvxViewModel viewModel, IMvxNavigateEventArgs args)
        {
            if (args.Cancel)
            {
                return false;
            }

            var hasNavigated = await ViewDispatcher.ShowViewModel(request).ConfigureAwait(false);
            if (!hasNavigated)
            {
                return false;
            }

            if (viewModel.InitializeTask?.Task != null)
            {
                await viewModel.InitializeTask.Task.ConfigureAwait(false);
            }

            OnDidNavigate(this, args);
            return true;
        }

        /// <summary>
        /// As <see cref="Navigate(MvxViewModelRequest, IMvxViewModel, IMvxNavigateEventArgs)"/>,
        /// then waits for the view model's result: the one given to Close, or the default when
        /// the wait is cancelled (view destroyed) or the view isn't shown.
        /// </summary>
        protected virtual async Task<TResult> NavigateForResult<TResult>(MvxViewModelRequest request, IMvxViewModelResult<TResult> viewModel, IMvxNavigateEventArgs args)
        {
            if (args.Cancel)
            {
                return default(TResult);
            }

            // The cancellation token is only carried in the event args here, so nothing in this
            // stub watches it, and cancelling it neither stops the showing nor ends the wait for a
            // result. MvvmCross itself registers the token and, when it is cancelled, closes the
            // view model with the default result.
            var tcs = new TaskCompletionSource<object>();
            viewModel.CloseCompletionSource = tcs;
            _tcsResults.AddOrUpdate(viewModel, tcs);

            var hasNavigated = await ViewDispatcher.ShowViewModel(request).ConfigureAwait(false);
            if (!hasNavigated)
            {
                _tcsResults.Remove(viewModel);
                return default(TResult);
            }

            if (viewModel.InitializeTask?.Task != null)
            {
                await viewModel.InitializeTask.Task.ConfigureAwait(false);
            }

            OnDidNavigate(this, args);

            try
            {
                return (TResult)await tcs.Task.ConfigureAwait(false);
            }
            catch (Exception)
            {
                return default(TResult);
            }
        }

        private MvxNavigateEventArgs WillNavigateArgs(IMvxViewModel viewModel, CancellationToken cancellationToken)
        {
            var args = new MvxNavigateEventArgs(viewModel, NavigationMode.Show, cancellationToken);
            OnWillNavigate(this, args);
            return args;
        }

        #endregion

        #region Navigate

        public virtual Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var args = WillNavigateArgs(viewModel, cancellationToken);
            var request = CreateRequest(viewModel, presentationBundle, args);
            return Navigate(request, viewModel, args);
        }

        public virtual Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var args = WillNavigateArgs(viewModel, cancellationToken);
            var request = CreateRequest(viewModel, param, presentationBundle, args);
            return Navigate(request, viewModel, args);
        }

        public virtual Task<TResult> Navigate<TResult>(IMvxViewModelResult<TResult> viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var args = WillNavigateArgs(viewModel, cancellationToken);
            var request = CreateRequest(viewModel, presentationBundle, args);
            return NavigateForResult(request, viewModel, args);
        }

        public virtual Task<TResult> Navigate<TParameter, TResult>(IMvxViewModel<TParameter, TResult> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var args = WillNavigateArgs(viewModel, cancellationToken);
            var request = CreateRequest(viewModel, param, presentationBundle, args);
            return NavigateForResult(request, viewModel, args);
        }

        public virtual Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var args = new MvxNavigateEventArgs(NavigationMode.Show, cancellationToken);
            var request = CreateRequest(viewModelType, presentationBundle, args);
            args.ViewModel = request.ViewModelInstance;
            OnWillNavigate(this, args);
            return Navigate(request, request.ViewModelInstance, args);
        }

        public virtual Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var args = new MvxNavigateEventArgs(NavigationMode.Show, cancellationToken);
            var request = CreateRequest(viewModelType, param, presentationBundle, args);
            args.ViewModel = request.ViewModelInstance;
            OnWillNavigate(this, args);
            return Navigate(request, request.ViewModelInstance, args);
        }

        public virtual Task<TResult> Navigate<TResult>(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var args = new MvxNavigateEventArgs(NavigationMode.Show, cancellationToken);
            var request = CreateRequest(viewModelType, presentationBundle, args);
            args.ViewModel = request.ViewModelInstance;
            OnWillNavigate(this, args);
            return NavigateForResult(request, (IMvxViewModelResult<TResult>)request.ViewModelInstance, args);
        }

        public virtual Task<TResult> Navigate<TParameter, TResult>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var args = new MvxNavigateEventArgs(NavigationMode.Show, cancellationToken);
            var request = CreateRequest(viewModelType, param, presentationBundle, args);
            args.ViewModel = request.ViewModelInstance;
            OnWillNavigate(this, args);
            return NavigateForResult(request, (IMvxViewModelResult<TResult>)request.ViewModelInstance, args);
        }

        public virtual Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : IMvxViewModel
        {
            return Navigate(typeof(TViewModel), presentationBundle, cancellationToken);
        }

        public virtual Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : IMvxViewModel<TParameter>
        {
            return Navigate(typeof(TViewModel), param, presentationBundle, cancellationToken);
        }

        public virtual Task<TResult> Navigate<TViewModel, TResult>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : IMvxViewModelResult<TResult>
        {
            return Navigate<TResult>(typeof(TViewModel), presentationBundle, cancellationToken);
        }

        public virtual Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default(CancellationToken))
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            return Navigate<TParameter, TResult>(typeof(TViewModel), param, presentationBundle, cancellationToken);
        }

        public virtual Task<bool> CanNavigate<TViewModel>()
            where TViewModel : IMvxViewModel
        {
            return CanNavigate(typeof(TViewModel));
        }

        /// <summary>
        /// True when the type is a view model the IoC could build.
        /// </summary>
        public virtual Task<bool> CanNavigate(Type viewModelType)
        {
            var can = viewModelType != null && typeof(IMvxViewModel).IsAssignableFrom(viewModelType)
                      && !viewModelType.IsAbstract && !viewModelType.IsInterface;
            return Task.FromResult(can);
        }

        #endregion

        #region Presentation and close

        public virtual async Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default(CancellationToken))
        {
            var args = new ChangePresentationEventArgs(hint);
            OnWillChangePresentation(this, args);
            var result = await ViewDispatcher.ChangePresentation(hint).ConfigureAwait(false);
            args.Result = result;
            OnDidChangePresentation(this, args);
            return result;
        }

        public virtual async Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default(CancellationToken))
        {
            var args = new MvxNavigateEventArgs(viewModel, NavigationMode.Close, cancellationToken);
            OnWillClose(this, args);
            if (args.Cancel)
            {
                return false;
            }

            var close = await ViewDispatcher.ChangePresentation(new MvxClosePresentationHint(viewModel)).ConfigureAwait(false);
            OnDidClose(this, args);
            return close;
        }

        /// <summary>
        /// Closes the view model and, once closed, hands the result to the caller awaiting the
        /// navigation. While closing, the view model's own cancellation is switched off so that
        /// destroying its view does not cancel the wait.
        /// </summary>
        public virtual async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default(CancellationToken))
        {
            _tcsResults.TryGetValue(viewModel, out var tcs);
            viewModel.CloseCompletionSource = null;

            try
            {
                var closeResult = await Close(viewModel, cancellationToken).ConfigureAwait(false);
                if (closeResult)
                {
                    tcs?.TrySetResult(result);
                    _tcsResults.Remove(viewModel);
                }
                else
                {
                    viewModel.CloseCompletionSource = tcs;
                }

                return closeResult;
            }
            catch (Exception exception)
            {
                tcs?.TrySetException(exception);
                return false;
            }
        }

        #endregion
    }
}
