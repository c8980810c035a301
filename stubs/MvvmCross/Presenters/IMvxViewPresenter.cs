// Replacement for MvvmCross written for this project: the presenter seam (the platform half shows
// views; this half decides what to show).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);

        Task<bool> ChangePresentation(MvxPresentationHint hint);

        void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action)
            where THint : MvxPresentationHint;

        Task<bool> Close(IMvxViewModel toClose);
    }

    /// <summary>
    /// Keeps the handlers of presentation hints, by hint type.
    /// </summary>
    public abstract class MvxViewPresenter : IMvxViewPresenter
    {
        private readonly Dictionary<Type, Func<MvxPresentationHint, Task<bool>>> _presentationHintHandlers =
            new Dictionary<Type, Func<MvxPresentationHint, Task<bool>>>();

        public void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action)
            where THint : MvxPresentationHint
        {
            _presentationHintHandlers[typeof(THint)] = hint => action((THint)hint);
        }

        /// <summary>
        /// Runs the handler registered for the hint's type (or one of its base types); false when
        /// there is none.
        /// </summary>
        protected async Task<bool> HandlePresentationChange(MvxPresentationHint hint)
        {
            for (var type = hint.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (_presentationHintHandlers.TryGetValue(type, out var handler))
                {
                    return await handler(hint).ConfigureAwait(true);
                }
            }

            return false;
        }

        public abstract Task<bool> Show(MvxViewModelRequest request);

        public abstract Task<bool> ChangePresentation(MvxPresentationHint hint);

        public abstract Task<bool> Close(IMvxViewModel toClose);
    }
}
