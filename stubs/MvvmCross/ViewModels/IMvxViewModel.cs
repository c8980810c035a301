// Replacement for MvvmCross written for this project: the view model contracts and their lifecycle.
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// The lifecycle: built by the IoC, Init(bundle), ReloadState(saved state), Start, Prepare,
    /// Prepare(parameter), then Initialize (its task in <see cref="InitializeTask"/>); the view
    /// then calls ViewCreated, ViewAppearing, ViewAppeared, ViewDisappearing, ViewDisappeared and
    /// ViewDestroy.
    /// </summary>
    public interface IMvxViewModel
    {
        void ViewCreated();

        void ViewAppearing();

        void ViewAppeared();

        void ViewDisappearing();

        void ViewDisappeared();

        void ViewDestroy(bool viewFinishing = true);

        void Init(IMvxBundle parameters);

        void ReloadState(IMvxBundle state);

        void Start();

        void SaveState(IMvxBundle state);

        void Prepare();

        Task Initialize();

        MvxNotifyTask InitializeTask { get; set; }
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    /// <summary>
    /// A view model that hands a result back to the one that navigated to it; the navigation
    /// service completes <see cref="CloseCompletionSource"/> when it is closed with a result.
    /// </summary>
    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }
}
