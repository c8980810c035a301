// Replacement for MvvmCross written for this project: the view side of the view/presenter seam.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Exceptions;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Views
{
    public interface IMvxView : IMvxDataConsumer
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxView<TViewModel> : IMvxView
        where TViewModel : class, IMvxViewModel
    {
        new TViewModel ViewModel { get; set; }
    }

    public interface IMvxViewFinder
    {
        Type GetViewType(Type viewModelType);
    }

    /// <summary>
    /// Which view shows which view model.
    /// </summary>
    public interface IMvxViewsContainer : IMvxViewFinder
    {
        void AddAll(IDictionary<Type, Type> viewModelViewLookup);

        void Add(Type viewModelType, Type viewType);

        void Add<TViewModel, TView>()
            where TViewModel : IMvxViewModel
            where TView : IMvxView;

        void AddSecondary(IMvxViewFinder finder);

        void SetLastResort(IMvxViewFinder finder);
    }

    public abstract class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly Dictionary<Type, Type> _bindingMap = new Dictionary<Type, Type>();
        private readonly List<IMvxViewFinder> _secondaryViewFinders = new List<IMvxViewFinder>();
        private IMvxViewFinder _lastResortViewFinder;

        public void AddAll(IDictionary<Type, Type> viewModelViewLookup)
        {
            foreach (var pair in viewModelViewLookup)
            {
                Add(pair.Key, pair.Value);
            }
        }

        public void Add(Type viewModelType, Type viewType)
        {
            _bindingMap[viewModelType] = viewType;
        }

        public void Add<TViewModel, TView>()
            where TViewModel : IMvxViewModel
            where TView : IMvxView
        {
            Add(typeof(TViewModel), typeof(TView));
        }

        public void AddSecondary(IMvxViewFinder finder)
        {
            _secondaryViewFinders.Add(finder);
        }

        public void SetLastResort(IMvxViewFinder finder)
        {
            _lastResortViewFinder = finder;
        }

        /// <summary>
        /// The registered view, else the secondary finders', else the last resort's; throws when
        /// none knows one.
        /// </summary>
        public virtual Type GetViewType(Type viewModelType)
        {
            if (viewModelType == null)
            {
                throw new MvxException("No view model type given");
            }

            if (_bindingMap.TryGetValue(viewModelType, out var binding))
            {
                return binding;
            }

            foreach (var finder in _secondaryViewFinders)
            {
                binding = finder.GetViewType(viewModelType);
                if (binding != null)
                {
                    return binding;
                }
            }

            binding = _lastResortViewFinder?.GetViewType(viewModelType);
            if (binding != null)
            {
                return binding;
            }

            throw new KeyNotFoundException("Could not find view for " + viewModelType);
        }
    }

    /// <summary>
    /// What the navigation service talks to: shows a request's view model and applies
    /// presentation changes, on the main thread.
    /// </summary>
    public interface IMvxViewDispatcher : IMvxMainThreadDispatcher, IMvxMainThreadAsyncDispatcher
    {
        Task<bool> ShowViewModel(MvxViewModelRequest request);

        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }

    /// <summary>
    /// Hands requests and hints to the presenter (given, or the registered
    /// <see cref="IMvxViewPresenter"/>), on the caller's thread.
    /// </summary>
    public class MvxViewDispatcher : MvxMainThreadAsyncDispatcher, IMvxViewDispatcher
    {
        private IMvxViewPresenter _presenter;

        public MvxViewDispatcher(IMvxViewPresenter presenter = null)
        {
            _presenter = presenter;
        }

        public IMvxViewPresenter Presenter
        {
            get => _presenter ?? (_presenter = Mvx.IoCProvider.Resolve<IMvxViewPresenter>());
            set => _presenter = value;
        }

        public virtual async Task<bool> ShowViewModel(MvxViewModelRequest request)
        {
            var shown = false;
            await ExecuteOnMainThreadAsync(async () => shown = await Presenter.Show(request).ConfigureAwait(true), false).ConfigureAwait(true);
            return shown;
        }

        public virtual async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            var changed = false;
            await ExecuteOnMainThreadAsync(async () => changed = await Presenter.ChangePresentation(hint).ConfigureAwait(true), false).ConfigureAwait(true);
            return changed;
        }
    }
}
