// Replacement for MvvmCross written for this project: the arguments of the navigation events.
using System;
using System.Threading;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation.EventArguments
{
    public enum NavigationMode
    {
        Show,
        Close,
        Reload
    }

    public interface IMvxNavigateEventArgs
    {
        IMvxViewModel ViewModel { get; set; }

        NavigationMode Mode { get; set; }

        /// <summary>
        /// Set by a WillNavigate/WillClose handler to stop the navigation.
        /// </summary>
        bool Cancel { get; set; }

        CancellationToken CancellationToken { get; }
    }

    public class MvxNavigateEventArgs : EventArgs, IMvxNavigateEventArgs
    {
        public MvxNavigateEventArgs(NavigationMode mode, CancellationToken cancellationToken = default(CancellationToken))
        {
            Mode = mode;
            CancellationToken = cancellationToken;
        }

        public MvxNavigateEventArgs(IMvxViewModel viewModel, NavigationMode mode, CancellationToken cancellationToken = default(CancellationToken))
            : this(mode, cancellationToken)
        {
            ViewModel = viewModel;
        }

        public IMvxViewModel ViewModel { get; set; }

        public NavigationMode Mode { get; set; }

        public bool Cancel { get; set; }

        public CancellationToken CancellationToken { get; }
    }

    public class ChangePresentationEventArgs : EventArgs
    {
        public ChangePresentationEventArgs(MvxPresentationHint hint)
        {
            Hint = hint;
        }

        public MvxPresentationHint Hint { get; set; }

        public bool? Result { get; set; }
    }

    public delegate void BeforeNavigateEventHandler(object sender, IMvxNavigateEventArgs e);

    public delegate void AfterNavigateEventHandler(object sender, IMvxNavigateEventArgs e);

    public delegate void BeforeCloseEventHandler(object sender, IMvxNavigateEventArgs e);

    public delegate void AfterCloseEventHandler(object sender, IMvxNavigateEventArgs e);

    public delegate void BeforeChangePresentationEventHandler(object sender, ChangePresentationEventArgs e);

    public delegate void AfterChangePresentationEventHandler(object sender, ChangePresentationEventArgs e);
}
