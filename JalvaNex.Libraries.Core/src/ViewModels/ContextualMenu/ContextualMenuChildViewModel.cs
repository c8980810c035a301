using System;

namespace JalvaNex.Libraries.Core.ViewModels.ContextualMenu
{
    /// <summary>
    /// A view model shown inside another one (a page of a pager, an item of a list): it knows its
    /// parent, and its members may depend on the parent's properties ("Parent.Name").
    /// </summary>
    /// <typeparam name="TParentViewModel">Type of the parent view model.</typeparam>
    public abstract class ContextualMenuChildViewModel<TParentViewModel> : ContextualMenuViewModel
        where TParentViewModel : ViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextualMenuChildViewModel{TParentViewModel}"/> class.
        /// </summary>
        /// <param name="parent">The parent view model.</param>
        protected ContextualMenuChildViewModel(TParentViewModel parent)
        {
            Parent = parent ?? throw new ArgumentNullException(nameof(parent));
            RefreshDependencySources();
        }

        /// <summary>
        /// The parent view model.
        /// </summary>
        public TParentViewModel Parent { get; }

        /// <summary>
        /// A child provides its options to its parent's application context, not one of its own.
        /// </summary>
        protected override bool OwnsApplicationContext => false;
    }
}
