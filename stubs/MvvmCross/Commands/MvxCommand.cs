// Replacement for MvvmCross written for this project: synchronous commands.
using System;
using MvvmCross.Base;

namespace MvvmCross.Commands
{
    /// <summary>
    /// Raises CanExecuteChanged through the main thread dispatcher when one is registered.
    /// </summary>
    public class MvxCommandBase
    {
        /// <summary>
        /// Handlers are held by a plain event here, so a subscriber lives as long as the command;
        /// MvvmCross by default routes subscriptions through a weak command helper that does not
        /// keep subscribers alive.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            void Raise() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

            IMvxMainThreadAsyncDispatcher dispatcher = null;
            if (Mvx.IoCProvider?.TryResolve(out dispatcher) == true)
            {
                dispatcher.ExecuteOnMainThreadAsync(Raise);
            }
            else
            {
                Raise();
            }
        }

        /// <summary>
        /// The parameter as T: the default of T for null, else a cast (a value of another type
        /// is converted when it can be).
        /// </summary>
        protected static T Cast<T>(object parameter)
        {
            if (parameter == null)
            {
                return default(T);
            }

            if (parameter is T typed)
            {
                return typed;
            }

            var targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (targetType.IsEnum)
            {
                return (T)Enum.Parse(targetType, parameter.ToString(), true);
            }

            return (T)Convert.ChangeType(parameter, targetType, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Func<bool> _canExecute;
        private readonly Action _execute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public bool CanExecute() => CanExecute(null);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }

        public void Execute() => Execute(null);
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand, IMvxCommand<T>
    {
        private readonly Func<T, bool> _canExecute;
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(Cast<T>(parameter));

        public bool CanExecute() => CanExecute(null);

        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(Cast<T>(parameter));
            }
        }

        public void Execute() => Execute(null);

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(parameter);
            }
        }
    }
}
