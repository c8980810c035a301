namespace JalvaNex.Libraries.Core.ViewModels.ContextualMenu
{
    /// <summary>
    /// A view model whose view hosts the views of other view models.
    /// </summary>
    public abstract class ContextualMenuHostViewModel : ContextualMenuViewModel
    {
        private ContextualMenuViewModel _hostedViewModel;

        /// <summary>
        /// The view model hosted now.
        /// </summary>
        public ContextualMenuViewModel HostedViewModel
        {
            get => _hostedViewModel;
            set
            {
                if (!ReferenceEquals(_hostedViewModel, value))
                {
                    _hostedViewModel = value;
                    RaisePropertyChanged(() => HostedViewModel);
                }
            }
        }
    }
}
