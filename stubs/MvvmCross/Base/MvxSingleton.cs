// Replacement for MvvmCross written for this project: one instance of a type per process.
using System;
using System.Collections.Generic;

namespace MvvmCross.Base
{
    /// <summary>
    /// Base for the framework singletons (IoC container, setup). The instance is set by the
    /// constructor of the derived type and cleared again by <see cref="ClearAllSingletons"/>.
    /// </summary>
    public abstract class MvxSingleton : IDisposable
    {
        private static readonly List<MvxSingleton> _singletons = new List<MvxSingleton>();

        protected MvxSingleton()
        {
            lock (_singletons)
            {
                _singletons.Add(this);
            }
        }

        ~MvxSingleton()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }

        /// <summary>
        /// Disposes every framework singleton, so a new container and setup can be created (tests).
        /// </summary>
        public static void ClearAllSingletons()
        {
            lock (_singletons)
            {
                foreach (var singleton in _singletons.ToArray())
                {
                    singleton.Dispose();
                }

                _singletons.Clear();
            }
        }
    }

    public abstract class MvxSingleton<TInterface> : MvxSingleton
        where TInterface : class
    {
        protected MvxSingleton()
        {
            if (Instance != null)
            {
                throw new Exceptions.MvxException("You cannot create more than one instance of MvxSingleton " + typeof(TInterface).Name);
            }

            Instance = this as TInterface;
        }

        public static TInterface Instance { get; private set; }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && ReferenceEquals(Instance, this))
            {
                Instance = null;
            }

            base.Dispose(isDisposing);
        }
    }
}
