/*
 * Keeps a list of application contexts, one entry per view model, with the most recently set entry
 * last. Every member works under a single lock, and the current view model, options and tag checks
 * all read the last entry.
 */
using System.Collections.Generic;
using System.Linq;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;

namespace JalvaNex.Libraries.Core.Services.ApplicationContext
{
    /// <summary>
    /// Keeps the application contexts of the view models shown, most recent last.
    /// </summary>
    public class ApplicationContextService : IApplicationContextService
    {
        #region Nested types

        /// <summary>
        /// The context of one view model.
        /// </summary>
        private sealed class ContextEntry
        {
            public IApplicationContextViewModel ViewModel { get; set; }

            public ContextOptionsCollection Options { get; set; }

            public HashSet<string> Tags { get; set; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Guards _contexts for every read and write, so each member sees the list whole.
        /// </summary>
        private readonly object _lock = new object();
        private readonly List<ContextEntry> _contexts = new List<ContextEntry>();

        #endregion

        #region IApplicationContextService

        /// <inheritdoc/>
        public IApplicationContextViewModel CurrentViewModel
        {
            get
            {
                lock (_lock)
                {
                    // Null when no context has been set or all have been removed.
                    return _contexts.LastOrDefault()?.ViewModel;
                }
            }
        }

        /// <inheritdoc/>
        public ContextOptionsCollection CurrentOptions
        {
            get
            {
                lock (_lock)
                {
                    return _contexts.LastOrDefault()?.Options;
                }
            }
        }

        /// <inheritdoc/>
        public void SetContext(IApplicationContextViewModel viewModel, ContextOptionsCollection options, IEnumerable<string> tags = null)
        {
            if (viewModel == null)
            {
                return;
            }

            lock (_lock)
            {
                // Removing by reference keeps at most one entry per view model and moves a view
                // model that is set again to the end, making it current again.
                _contexts.RemoveAll(c => ReferenceEquals(c.ViewModel, viewModel));
                // Null options become an empty collection, and the tags are copied into a new set,
                // so later changes to the caller's sequence do not reach the entry.
                _contexts.Add(new ContextEntry
                {
                    ViewModel = viewModel,
                    Options = options ?? new ContextOptionsCollection(),
                    Tags = new HashSet<string>(tags ?? Enumerable.Empty<string>())
                });
            }
        }

        /// <inheritdoc/>
        public bool RemoveContext(object viewModel)
        {
            lock (_lock)
            {
                // True when the view model had an entry; removing the last entry makes the one
                // before it current.
                return _contexts.RemoveAll(c => ReferenceEquals(c.ViewModel, viewModel)) > 0;
            }
        }

        /// <inheritdoc/>
        public bool ValidateTag(string tag)
        {
            lock (_lock)
            {
                var current = _contexts.LastOrDefault();
                // Only the current context's tags are checked, using the set's default
                // case-sensitive string comparison; a null tag or no context gives false.
                return current != null && tag != null && current.Tags.Contains(tag);
            }
        }

        #endregion
    }
}
