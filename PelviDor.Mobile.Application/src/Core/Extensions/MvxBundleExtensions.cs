using System;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.Core.Extensions
{
    /// <summary>
    /// Métodos de extensión para manipular de forma segura las descargas.
    /// </summary>
    public static class MvxBundleExtensions
    {
        #region ExtensionsMethods
        /// <summary>
        /// Obtiene un valor del bundle y lo devuelve
        /// </summary>
        /// <typeparam name="T">valor del diccionario</typeparam>
        /// <param name="bundle">Descarga de mvvmcross donde </param>
        /// <param name="valueName">Nombre del valor a obtener</param>
        /// <param name="defaultValue">Valor por el que se retornará si hay algún error</param>
        /// <param name="transformFunc">Opcional caso de que se tiene que enviar un tipo de transformación</param>
        public static T GetValue<T>(this IMvxBundle bundle, string valueName, T defaultValue,
            Func<string, T> transformFunc = null)
        {
            // The default is returned only for a null or empty bundle or a missing key. A value
            // that is present but cannot be converted throws.
            if (!ValidateBundleData(bundle, valueName))
            {
                return defaultValue;
            }

            string value = bundle.Data[valueName];

            if (transformFunc != null)
            {
                // When a transform is given it alone decides the result, and ChangeType is
                // skipped.
                return transformFunc(value);
            }
           
            // Uses the current culture. For example, "12" with T = int gives 12, while "abc"
            // throws FormatException.
            return (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// Obtiene un valor del bundle y lo devuelve
        /// </summary>
        /// <param name="bundle">Descarga de mvvmcross donde </param>
        /// <param name="valueName">Nombre del valor a obtener</param>
        /// <param name="defaultValue">Valor por el que se retornará si hay algún error</param>
        public static string GetValue(this IMvxBundle bundle, string valueName, string defaultValue)
        {
            if (!ValidateBundleData(bundle, valueName))
            {
                return defaultValue;
            }

            // A key that is present but holds null returns null, not the default.
            return bundle.Data[valueName];
        }

        /// <summary>
        /// Obtiene un valor del bundle y lo devuelve
        /// </summary>
        /// <param name="bundle">Descarga de mvvmcross donde </param>
        /// <param name="valueName">Nombre del valor a obtener</param>
        /// <param name="defaultValue">Valor por el que se retornará si hay algún error</param>
        public static bool GetValue(this IMvxBundle bundle, string valueName, bool defaultValue)
        {
            if (!ValidateBundleData(bundle, valueName))
            {
                return defaultValue;
            }

            // Accepts "True" or "False" in any case, ignoring surrounding whitespace. Other text
            // throws FormatException, and a null value gives false.
            return Convert.ToBoolean(bundle.Data[valueName]);
        }

        /// <summary>
        /// Obtiene un valor del bundle y lo devuelve
        /// </summary>
        /// <param name="bundle">Descarga de mvvmcross donde </param>
        /// <param name="valueName">Nombre del valor a obtener</param>
        /// <param name="defaultValue">Valor por el que se retornará si hay algún error</param>
        public static Guid GetValue(this IMvxBundle bundle, string valueName, Guid defaultValue)
        {
            if (!ValidateBundleData(bundle, valueName))
            {
                return defaultValue;
            }

            // The value must be a parsable GUID string. Otherwise the constructor throws, and no
            // default is returned.
            return new Guid(bundle.Data[valueName]);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// False for a null bundle, for data that is null or empty, or for a missing key. Only a
        /// true result allows the indexer to be read without a KeyNotFoundException.
        /// </summary>
        private static bool ValidateBundleData(IMvxBundle bundle, string valueName)
        {
            if (bundle == null || bundle.Data.IsNullOrEmpty())
            {
                return false;
            }

            if (!bundle.Data.ContainsKey(valueName))
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
