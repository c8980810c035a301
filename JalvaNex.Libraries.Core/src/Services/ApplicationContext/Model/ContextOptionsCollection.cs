using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;

namespace JalvaNex.Libraries.Core.Services.ApplicationContext.Model
{
    /// <summary>
    /// The options of a contextual menu, with updates by option identifier.
    /// </summary>
    public class ContextOptionsCollection : ObservableCollection<IOption>
    {
        #region Constructors

        /// <summary>
        /// An empty collection.
        /// </summary>
        public ContextOptionsCollection()
        {
        }

        /// <summary>
        /// A collection holding the given options.
        /// </summary>
        /// <param name="options">The options.</param>
        public ContextOptionsCollection(IEnumerable<IOption> options)
            : base(options?.Where(o => o != null) ?? Enumerable.Empty<IOption>())
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Updates the option with the given identifier, if the collection holds it.
        /// </summary>
        /// <param name="optionId">Identifier of the option.</param>
        /// <param name="update">The update.</param>
        /// <returns>Whether the option was found and updated.</returns>
        public bool SafeUpdateOption(string optionId, Action<IOption> update)
        {
            var option = Find(optionId);
            if (option == null || update == null)
            {
                return false;
            }

            update(option);
            return true;
        }

        /// <summary>
        /// Updates the option with the given identifier, if the collection holds it and it is of the
        /// given type.
        /// </summary>
        /// <typeparam name="TOption">Type of the option.</typeparam>
        /// <param name="optionId">Identifier of the option.</param>
        /// <param name="update">The update.</param>
        /// <returns>Whether the option was found and updated.</returns>
        public bool SafeUpdateOption<TOption>(string optionId, Action<TOption> update)
            where TOption : class, IOption
        {
            if (!(Find(optionId) is TOption option) || update == null)
            {
                return false;
            }

            update(option);
            return true;
        }

        /// <summary>
        /// Updates, asynchronously, the option with the given identifier, if the collection holds it.
        /// </summary>
        /// <param name="optionId">Identifier of the option.</param>
        /// <param name="update">The update.</param>
        /// <returns>Whether the option was found and updated.</returns>
        public async Task<bool> SafeUpdateOptionAsync(string optionId, Func<IOption, Task> update)
        {
            var option = Find(optionId);
            if (option == null || update == null)
            {
                return false;
            }

            await update(option).ConfigureAwait(true);
            return true;
        }

        #endregion

        #region Private methods

        private IOption Find(string optionId)
        {
            return optionId == null ? null : this.FirstOrDefault(o => o.Id == optionId);
        }

        #endregion
    }
}
