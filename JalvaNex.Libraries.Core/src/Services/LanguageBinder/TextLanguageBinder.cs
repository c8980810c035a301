using System;
using MvvmCross;
using MvvmCross.Localization;

namespace JalvaNex.Libraries.Core.Services.LanguageBinder
{
    /// <summary>
    /// Language binder over the application's text resources: a text is looked up, by its key,
    /// in the namespace and type (resource file) given at construction, through the registered
    /// <see cref="IMvxTextProvider"/>, so the language loaded last is the one read.
    /// </summary>
    public class TextLanguageBinder : ITextLanguageBinder
    {
        #region Fields

        private readonly string _namespaceName;
        private readonly string _typeName;
        private IMvxTextProvider _textProvider;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TextLanguageBinder"/> class.
        /// </summary>
        /// <param name="namespaceName">Namespace key of the texts (e.g. the application name).</param>
        /// <param name="typeName">Type key of the texts (the resource file).</param>
        public TextLanguageBinder(string namespaceName, string typeName)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The text provider; resolved on first use, so it may be registered after the binder.
        /// </summary>
        protected IMvxTextProvider TextProvider => _textProvider ?? (_textProvider = Mvx.IoCProvider.Resolve<IMvxTextProvider>());

        #endregion

        #region ITextLanguageBinder

        /// <summary>
        /// Gets the text of a key.
        /// </summary>
        /// <param name="entryKey">Key of the text.</param>
        /// <returns>The text of the loaded language.</returns>
        public virtual string GetText(string entryKey)
        {
            return TextProvider.GetText(_namespaceName, _typeName, entryKey);
        }

        /// <summary>
        /// Gets the text of a key and formats it with the given arguments.
        /// </summary>
        /// <param name="entryKey">Key of the text.</param>
        /// <param name="args">Format arguments.</param>
        /// <returns>The formatted text.</returns>
        public virtual string GetText(string entryKey, params object[] args)
        {
            var text = GetText(entryKey);
            return args == null || args.Length == 0 ? text : string.Format(text ?? string.Empty, args);
        }

        #endregion
    }
}
