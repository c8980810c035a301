using System;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.ViewModels;

namespace JalvaNex.Libraries.Core.Models
{
    /// <summary>
    /// Base of the bindable models: notifies its property changes, applies the
    /// <see cref="Attributes.DependsOnAttribute"/> and
    /// <see cref="Attributes.PropagateCollectionChangeAttribute"/> declared on its members, and
    /// releases its resources when disposed.
    /// </summary>
    public abstract class Model : MvxNotifyPropertyChanged, IDisposable
    {
        #region Fields

        private readonly PropertyDependencyManager _dependencies;
        private bool _disposed;
        private IMvxLanguageBinder _textSource;

        #endregion

        #region Constructor

        /// <summary>
        /// Starts following the dependencies declared on the model's members.
        /// </summary>
        protected Model()
        {
            _dependencies = new PropertyDependencyManager(this, name => RaisePropertyChanged(name));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Texts of the application; resolved on first use.
        /// </summary>
        protected IMvxLanguageBinder TextSource => _textSource ?? (_textSource = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>());

        /// <summary>
        /// Whether the model has been disposed.
        /// </summary>
        protected bool IsDisposed => _disposed;

        #endregion

        #region Protected methods

        /// <summary>
        /// Follows again the objects that dotted dependencies ("Parent.Name") start from.
        /// </summary>
        protected void RefreshDependencySources()
        {
            _dependencies.RefreshSources();
        }

        /// <summary>
        /// Releases the managed resources the model holds.
        /// </summary>
        protected virtual void DisposeManagedResources()
        {
        }

        /// <summary>
        /// Releases the model's resources.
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

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases the model's resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
