// Replacement for MvvmCross written for this project: runs the setup once per process.
using System;
using MvvmCross.Base;

namespace MvvmCross.Core
{
    /// <summary>
    /// Holds the one setup of the process and runs its two phases once; the platform's singleton
    /// derives and creates the setup.
    /// </summary>
    public abstract class MvxSetupSingleton : MvxSingleton<MvxSetupSingleton>
    {
        private readonly object _lockObject = new object();
        private IMvxSetup _setup;
        private bool _initialized;

        protected IMvxSetup Setup => _setup;

        protected virtual void CreateSetup()
        {
            _setup = CreateSetupInstance() ?? throw new Exceptions.MvxException("No setup created");
        }

        /// <summary>
        /// The platform's setup.
        /// </summary>
        protected abstract IMvxSetup CreateSetupInstance();

        /// <summary>
        /// Runs the setup's primary and secondary phases the first time; later calls return at once.
        /// </summary>
        public virtual void EnsureInitialized()
        {
            lock (_lockObject)
            {
                if (_initialized)
                {
                    return;
                }

                if (_setup == null)
                {
                    CreateSetup();
                }

                if (_setup.State == MvxSetupState.Uninitialized)
                {
                    _setup.InitializePrimary();
                }

                if (_setup.State == MvxSetupState.InitializedPrimary)
                {
                    _setup.InitializeSecondary();
                }

                _initialized = true;
            }
        }

        public bool IsInitialized => _initialized;

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                lock (_lockObject)
                {
                    _setup = null;
                    _initialized = false;
                }
            }

            base.Dispose(isDisposing);
        }
    }
}
