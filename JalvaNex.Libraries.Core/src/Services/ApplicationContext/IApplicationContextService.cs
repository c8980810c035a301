using System.Collections.Generic;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;

namespace JalvaNex.Libraries.Core.Services.ApplicationContext
{
    /// <summary>
    /// Keeps the application contexts of the view models shown, most recent last: each with the
    /// options its view model provides and its tags.
    /// </summary>
    public interface IApplicationContextService
    {
        /// <summary>
        /// The view model of the current (most recent) context, if any.
        /// </summary>
        IApplicationContextViewModel CurrentViewModel { get; }

        /// <summary>
        /// The options of the current context, if any.
        /// </summary>
        ContextOptionsCollection CurrentOptions { get; }

        /// <summary>
        /// Makes the context of a view model the current one, with its options and tags.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="options">The options it provides.</param>
        /// <param name="tags">The tags of its context.</param>
        void SetContext(IApplicationContextViewModel viewModel, ContextOptionsCollection options, IEnumerable<string> tags = null);

        /// <summary>
        /// Removes the context of a view model.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns>Whether it had a context.</returns>
        bool RemoveContext(object viewModel);

        /// <summary>
        /// Whether the current context has a tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <returns>True when the current context has the tag.</returns>
        bool ValidateTag(string tag);
    }
}
