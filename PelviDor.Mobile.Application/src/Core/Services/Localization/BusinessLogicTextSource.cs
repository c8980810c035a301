using System;
using PelviDor.Mobile.Business.Logic.Common;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;

namespace PelviDor.Mobile.Application.Core.Services.Localization
{
    /// <summary>
    /// Clase <see cref="ITextSource"/> que contiene los métodos necesarios para los recursos para el
    /// Business Logic
    /// </summary>
    public class BusinessLogicTextSource : ITextSource
    {
        #region Properties

        /// <summary>
        /// Resolves keys at read time; GetText only forwards to it, so missing keys behave as the
        /// binder decides.
        /// </summary>
        protected IMvxLanguageBinder MvxLanguageBinder { get; }

        /// <summary>
        /// Loads the resource files; LoadResources forwards to it so business logic can switch
        /// language without knowing the plugin.
        /// </summary>
        protected IMvxTextProviderBuilder TextProviderBuilder { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mvxLanguageBinder">Objeto para obtener los recursos</param>
        /// <param name="textProviderBuilder">Objeto para cargar los recursos</param>
        public BusinessLogicTextSource(IMvxLanguageBinder mvxLanguageBinder,
                                       IMvxTextProviderBuilder textProviderBuilder)
        {
            // Both dependencies are required; a null fails here rather than on the first text
            // lookup.
            MvxLanguageBinder = mvxLanguageBinder ?? throw new ArgumentNullException(nameof(mvxLanguageBinder));
            TextProviderBuilder =
                textProviderBuilder ?? throw new ArgumentNullException(nameof(textProviderBuilder));
        }

        #endregion

        #region ITextSource implementation

        /// <summary>
        /// Obtiene el valor del resource.
        /// </summary>
        /// <param name="textResourceKey">Clave a buscar.</param>
        /// <returns>The text.</returns>
        public string GetText(string textResourceKey)
        {
            // No caching here, so texts loaded later through LoadResources are seen at once.
            return MvxLanguageBinder.GetText(textResourceKey);
        }

        /// <summary>
        /// Carga los recursos.
        /// </summary>
        /// <param name="language">Lenguaje a cargar.</param>
        public void LoadResources(string language)
        {
            TextProviderBuilder.LoadResources(language);
        }

        #endregion
    }
}
