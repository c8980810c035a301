// Replacement for MvvmCross written for this project: a task whose completion is observable
// through PropertyChanged (for bindings).
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Watches a task: when it ends, hands a fault or cancellation to the exception callback (it
    /// is then not rethrown anywhere) and raises PropertyChanged for its state properties.
    /// </summary>
    public class MvxNotifyTask : INotifyPropertyChanged
    {
        private readonly Action<Exception> _onException;

        protected MvxNotifyTask(Task task, Action<Exception> onException)
        {
            Task = task;
            _onException = onException;
            TaskCompleted = MonitorTaskAsync(task);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Task Task { get; }

        /// <summary>
        /// Ends when the watched task has ended and the notifications are out; never faults.
        /// </summary>
        public Task TaskCompleted { get; }

        public TaskStatus Status => Task.Status;

        public bool IsCompleted => Task.IsCompleted;

        public bool IsNotCompleted => !Task.IsCompleted;

        public bool IsSuccessfullyCompleted => Task.Status == TaskStatus.RanToCompletion;

        public bool IsCanceled => Task.IsCanceled;

        public bool IsFaulted => Task.IsFaulted;

        public AggregateException Exception => Task.Exception;

        public Exception InnerException => Exception?.InnerException;

        public string ErrorMessage => InnerException?.Message;

        private async Task MonitorTaskAsync(Task task)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // A fault or cancellation goes to the callback only; it is observed here.
                _onException?.Invoke(exception);
            }

            NotifyProperties(task);
        }

        private void NotifyProperties(Task task)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged == null)
            {
                return;
            }

            propertyChanged(this, new PropertyChangedEventArgs(nameof(Status)));
            propertyChanged(this, new PropertyChangedEventArgs(nameof(IsCompleted)));
            propertyChanged(this, new PropertyChangedEventArgs(nameof(IsNotCompleted)));
            if (task.IsCanceled)
            {
                propertyChanged(this, new PropertyChangedEventArgs(nameof(IsCanceled)));
            }
            else if (task.IsFaulted)
            {
                propertyChanged(this, new PropertyChangedEventArgs(nameof(IsFaulted)));
                propertyChanged(this, new PropertyChangedEventArgs(nameof(Exception)));
                propertyChanged(this, new PropertyChangedEventArgs(nameof(InnerException)));
                propertyChanged(this, new PropertyChangedEventArgs(nameof(ErrorMessage)));
            }
            else
            {
                OnSuccess(propertyChanged);
            }
        }

        protected virtual void OnSuccess(PropertyChangedEventHandler propertyChanged)
        {
            propertyChanged(this, new PropertyChangedEventArgs(nameof(IsSuccessfullyCompleted)));
        }

        public static MvxNotifyTask Create(Task task, Action<Exception> onException = null)
        {
            return new MvxNotifyTask(task, onException);
        }

        public static MvxNotifyTask Create(Func<Task> asyncAction, Action<Exception> onException = null)
        {
            return Create(Run(asyncAction), onException);
        }

        public static MvxNotifyTask<TResult> Create<TResult>(Task<TResult> task, TResult defaultResult = default(TResult), Action<Exception> onException = null)
        {
            return new MvxNotifyTask<TResult>(task, defaultResult, onException);
        }

        public static MvxNotifyTask<TResult> Create<TResult>(Func<Task<TResult>> asyncAction, TResult defaultResult = default(TResult), Action<Exception> onException = null)
        {
            return Create(Run(asyncAction), defaultResult, onException);
        }

        /// <summary>
        /// A synchronous throw of the action becomes a faulted task, as an async method would give.
        /// </summary>
        private static Task Run(Func<Task> asyncAction)
        {
            try
            {
                return asyncAction() ?? Task.CompletedTask;
            }
            catch (Exception exception)
            {
                return Task.FromException(exception);
            }
        }

        private static Task<TResult> Run<TResult>(Func<Task<TResult>> asyncAction)
        {
            try
            {
                return asyncAction();
            }
            catch (Exception exception)
            {
                return Task.FromException<TResult>(exception);
            }
        }
    }

    public sealed class MvxNotifyTask<TResult> : MvxNotifyTask
    {
        private readonly TResult _defaultResult;

        internal MvxNotifyTask(Task<TResult> task, TResult defaultResult, Action<Exception> onException)
            : base(task, onException)
        {
            _defaultResult = defaultResult;
        }

        public new Task<TResult> Task => (Task<TResult>)base.Task;

        /// <summary>
        /// The task's result once it has ended well, the default result before and otherwise.
        /// </summary>
        public TResult Result => Task.Status == TaskStatus.RanToCompletion ? Task.Result : _defaultResult;

        protected override void OnSuccess(PropertyChangedEventHandler propertyChanged)
        {
            base.OnSuccess(propertyChanged);
            propertyChanged(this, new PropertyChangedEventArgs(nameof(Result)));
        }
    }
}
