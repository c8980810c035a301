// Replacement for MvvmCross written for this project: objects that raise PropertyChanged.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
    public interface IMvxNotifyPropertyChanged : INotifyPropertyChanged, INotifyPropertyChanging
    {
        void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value);

        bool ShouldAlwaysRaiseInpcOnUserInterfaceThread();

        Task RaisePropertyChanged<T>(Expression<Func<T>> property);

        Task RaisePropertyChanged(string whichProperty);

        Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs);

        Task RaiseAllPropertiesChanged();
    }

    public enum MvxInpcInterceptionResult
    {
        NotIntercepted,
        RaisePropertyChanged,
        DoNotRaisePropertyChanged
    }

    /// <summary>
    /// Raises PropertyChanged through the main thread dispatcher when one is registered (else on
    /// the caller's thread); the returned task ends once the handlers have run.
    /// </summary>
    public abstract class MvxNotifyPropertyChanged : IMvxNotifyPropertyChanged
    {
        private static readonly PropertyChangedEventArgs AllPropertiesChanged = new PropertyChangedEventArgs(string.Empty);

        private bool _shouldAlwaysRaiseInpcOnUserInterfaceThread = true;
        private bool _shouldRaisePropertyChanging = true;
        /// <summary>
        /// In this stub the flag is only stored and read back, so no property change is ever
        /// logged; in MvvmCross, setting it makes RaisePropertyChanged trace each changed property
        /// name.
        /// </summary>
        private bool _shouldLogInpc;

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public bool ShouldAlwaysRaiseInpcOnUserInterfaceThread() => _shouldAlwaysRaiseInpcOnUserInterfaceThread;

        public void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value) => _shouldAlwaysRaiseInpcOnUserInterfaceThread = value;

        public bool ShouldRaisePropertyChanging() => _shouldRaisePropertyChanging;

        public void ShouldRaisePropertyChanging(bool value) => _shouldRaisePropertyChanging = value;

        public bool ShouldLogInpc() => _shouldLogInpc;

        public void ShouldLogInpc(bool value) => _shouldLogInpc = value;

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var name = GetPropertyNameFromExpression(property);
            return RaisePropertyChanged(name);
        }

        public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            var changedArgs = new PropertyChangedEventArgs(whichProperty);
            return RaisePropertyChanged(changedArgs);
        }

        public virtual Task RaiseAllPropertiesChanged()
        {
            return RaisePropertyChanged(AllPropertiesChanged);
        }

        public virtual async Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            // Interception lets a derived class swallow or redirect the event.
            if (InterceptRaisePropertyChanged(changedArgs) == MvxInpcInterceptionResult.DoNotRaisePropertyChanged)
            {
                return;
            }

            void RaiseChange() => PropertyChanged?.Invoke(this, changedArgs);

            var dispatcher = Dispatcher;
            if (ShouldAlwaysRaiseInpcOnUserInterfaceThread() && dispatcher != null)
            {
                await dispatcher.ExecuteOnMainThreadAsync(RaiseChange).ConfigureAwait(false);
            }
            else
            {
                RaiseChange();
            }
        }

        public virtual void RaisePropertyChanging<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanging(GetPropertyNameFromExpression(property));
        }

        public virtual void RaisePropertyChanging([CallerMemberName] string whichProperty = "")
        {
            if (ShouldRaisePropertyChanging())
            {
                PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(whichProperty));
            }
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the stored one; returns
        /// whether it did.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            RaisePropertyChanging(propertyName);
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected virtual MvxInpcInterceptionResult InterceptRaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            return MvxInpcInterceptionResult.NotIntercepted;
        }

        /// <summary>
        /// The registered main thread dispatcher, or null when there is none (then events are
        /// raised on the caller's thread).
        /// </summary>
        protected IMvxMainThreadAsyncDispatcher Dispatcher
        {
            get
            {
                IMvxMainThreadAsyncDispatcher dispatcher = null;
                Mvx.IoCProvider?.TryResolve(out dispatcher);
                return dispatcher;
            }
        }

        /// <summary>
        /// Runs the action through the main thread dispatcher (on the caller's thread when none is
        /// registered); with maskExceptions an exception is logged and swallowed.
        /// </summary>
        protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
        {
            IMvxMainThreadDispatcher dispatcher = null;
            if (Mvx.IoCProvider?.TryResolve(out dispatcher) == true)
            {
                dispatcher.RequestMainThreadAction(action, maskExceptions);
                return;
            }

            MvxMainThreadDispatcher.ExceptionMaskedAction(action, maskExceptions);
        }

        protected Task InvokeOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            var dispatcher = Dispatcher;
            if (dispatcher != null)
            {
                return dispatcher.ExecuteOnMainThreadAsync(action, maskExceptions);
            }

            MvxMainThreadDispatcher.ExceptionMaskedAction(action, maskExceptions);
            return Task.CompletedTask;
        }

        protected static string GetPropertyNameFromExpression<T>(Expression<Func<T>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            var body = expression.Body;
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            if (body is MemberExpression member && member.Member is PropertyInfo)
            {
                return member.Member.Name;
            }

            throw new ArgumentException("The expression must name a property, as in () => Property", nameof(expression));
        }
    }
}
