// Replacement for MvvmCross written for this project: asynchronous commands.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.Commands
{
    /// <summary>
    /// Runs a task per execution; unless concurrent execution is allowed, the command can't run
    /// again while one run is on (CanExecute is false then). Execute(object) starts the task and
    /// returns; ExecuteAsync awaits it.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly object _syncRoot = new object();
        private readonly bool _allowConcurrentExecutions;
        private CancellationTokenSource _cancellationTokenSource;
        private int _concurrentExecutions;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions = false)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        protected CancellationToken CancelToken => _cancellationTokenSource?.Token ?? CancellationToken.None;

        public bool IsRunning => _concurrentExecutions > 0;

        public void Cancel()
        {
            lock (_syncRoot)
            {
                _cancellationTokenSource?.Cancel();
            }
        }

        public bool CanExecute(object parameter)
        {
            if (!_allowConcurrentExecutions && IsRunning)
            {
                return false;
            }

            return CanExecuteImpl(parameter);
        }

        public bool CanExecute() => CanExecute(null);

        public async void Execute(object parameter)
        {
            // As any async void handler: a fault goes to the unhandled exception path.
            await ExecuteAsync(parameter, hideCanceledException: true).ConfigureAwait(false);
        }

        public void Execute() => Execute(null);

        protected async Task ExecuteAsync(object parameter, bool hideCanceledException)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            lock (_syncRoot)
            {
                if (_concurrentExecutions == 0)
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                }

                _concurrentExecutions++;
            }

            // This runs even when concurrent runs are allowed, whereas MvvmCross raises
            // CanExecuteChanged only when they are not.
            RaiseCanExecuteChanged();
            try
            {
                await ExecuteConcreteAsync(parameter, CancelToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (hideCanceledException)
            {
            }
            finally
            {
                lock (_syncRoot)
                {
                    _concurrentExecutions--;
                    if (_concurrentExecutions == 0)
                    {
                        _cancellationTokenSource?.Dispose();
                        _cancellationTokenSource = null;
                    }
                }

                RaiseCanExecuteChanged();
            }
        }

        protected abstract bool CanExecuteImpl(object parameter);

        protected abstract Task ExecuteConcreteAsync(object parameter, CancellationToken cancelToken);
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<CancellationToken, Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            _execute = _ => execute();
            _canExecute = canExecute;
        }

        public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public Task ExecuteAsync(object parameter = null) => ExecuteAsync(parameter, false);

        protected override bool CanExecuteImpl(object parameter) => _canExecute == null || _canExecute();

        /// <summary>
        /// Here a null task from the delegate counts as finished, whereas MvvmCross returns the
        /// delegate's task as it is, so awaiting a null would throw.
        /// </summary>
        protected override Task ExecuteConcreteAsync(object parameter, CancellationToken cancelToken) => _execute(cancelToken) ?? Task.CompletedTask;
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand, IMvxAsyncCommand<T>
    {
        private readonly Func<T, CancellationToken, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            _execute = (p, _) => execute(p);
            _canExecute = canExecute;
        }

        public MvxAsyncCommand(Func<T, CancellationToken, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public Task ExecuteAsync(object parameter = null) => ExecuteAsync(parameter, false);

        public Task ExecuteAsync(T parameter) => ExecuteAsync((object)parameter, false);

        public bool CanExecute(T parameter) => CanExecute((object)parameter);

        public void Execute(T parameter) => Execute((object)parameter);

        protected override bool CanExecuteImpl(object parameter) => _canExecute == null || _canExecute(Cast<T>(parameter));

        /// <summary>
        /// Same fallback for a null task as the non-generic command.
        /// </summary>
        protected override Task ExecuteConcreteAsync(object parameter, CancellationToken cancelToken) => _execute(Cast<T>(parameter), cancelToken) ?? Task.CompletedTask;
    }
}
