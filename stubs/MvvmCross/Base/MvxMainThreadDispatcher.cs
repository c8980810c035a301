// Replacement for MvvmCross written for this project: the main (UI) thread dispatcher. The portable
// one runs the actions on the caller's thread; the Android half (stubs/MvvmCross.Droid) posts them
// to the UI thread.
using System;
using System.Threading.Tasks;
using MvvmCross.Exceptions;
using MvvmCross.Logging;

namespace MvvmCross.Base
{
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);

        bool IsOnMainThread { get; }
    }

    public interface IMvxMainThreadAsyncDispatcher
    {
        Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);

        Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true);
    }

    /// <summary>
    /// Runs each action at once on the calling thread. A platform half may derive and post the
    /// action to its UI thread instead (override <see cref="RequestMainThreadAction"/> and
    /// <see cref="IsOnMainThread"/>).
    /// </summary>
    public class MvxMainThreadDispatcher : IMvxMainThreadDispatcher
    {
        public virtual bool IsOnMainThread => true;

        public virtual bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            ExceptionMaskedAction(action, maskExceptions);
            return true;
        }

        /// <summary>
        /// Runs the action; with maskExceptions an exception is logged and swallowed.
        /// </summary>
        public static void ExceptionMaskedAction(Action action, bool maskExceptions)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                if (!maskExceptions)
                {
                    throw;
                }

                LogMasked(exception);
            }
        }

        internal static void LogMasked(Exception exception)
        {
            IMvxLogProvider provider = null;
            if (Mvx.IoCProvider?.TryResolve(out provider) == true)
            {
                provider.GetLogFor("MvxMainThreadDispatcher").Error(exception, "Exception masked: {0}", exception.Message);
            }
        }
    }

    /// <summary>
    /// The awaitable forms; both go through <see cref="MvxMainThreadDispatcher.RequestMainThreadAction"/>,
    /// so a platform dispatcher that overrides it gets these too.
    /// </summary>
    public class MvxMainThreadAsyncDispatcher : MvxMainThreadDispatcher, IMvxMainThreadAsyncDispatcher
    {
        public virtual Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            if (IsOnMainThread)
            {
                ExceptionMaskedAction(action, maskExceptions);
                return Task.CompletedTask;
            }

            var completion = new TaskCompletionSource<bool>();
            RequestMainThreadAction(() =>
            {
                try
                {
                    action();
                    completion.SetResult(true);
                }
                catch (Exception exception)
                {
                    Fail(completion, exception, maskExceptions);
                }
            }, false);
            return completion.Task;
        }

        public virtual Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
        {
            var completion = new TaskCompletionSource<bool>();
            RequestMainThreadAction(async () =>
            {
                try
                {
                    await action().ConfigureAwait(true);
                    completion.SetResult(true);
                }
                catch (Exception exception)
                {
                    Fail(completion, exception, maskExceptions);
                }
            }, false);
            return completion.Task;
        }

        private static void Fail(TaskCompletionSource<bool> completion, Exception exception, bool maskExceptions)
        {
            if (maskExceptions)
            {
                LogMasked(exception);
                completion.SetResult(false);
            }
            else
            {
                completion.SetException(exception);
            }
        }
    }
}
