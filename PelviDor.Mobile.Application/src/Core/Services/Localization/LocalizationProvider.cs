/*
 * Builds the app's text provider with general namespace "PelviDor", declares one resource entry,
 * and loads it from the folder given at construction.
 */
using System.Collections.Generic;
using PelviDor.Mobile.Application.Core.Services.ResourceProvider;
using MvvmCross.Plugin.JsonLocalization;

namespace PelviDor.Mobile.Application.Core.Services.Localization
{
    /// <summary>
    /// Text provider builder for the app: general namespace "PelviDor", type key "TextResources",
    /// resource files read through ALVIVOResourceJsonDictionaryTextProvider.
    /// </summary>
    public class LocalizationProvider : MvxTextProviderBuilder
    {
        #region Fields

        private IDictionary<string, string> _dictionary;

        #endregion

        #region Properties

        #region Overrides of MvxTextProviderBuilder

        protected override IDictionary<string, string> ResourceFiles
        {
            get
            {
                // The dictionary is created on first read and then reused, and its single entry
                // has "TextResources" as both key and value.
                if (_dictionary == null)
                {
                    _dictionary = new Dictionary<string, string>();
                    _dictionary.Add("TextResources", "TextResources");
                }

                return _dictionary;
            }
        }

        #endregion

        #endregion

        #region Constructor

        public LocalizationProvider(string localisationFolder) : 
            base("PelviDor", "TextResources", new ALVIVOResourceJsonDictionaryTextProvider())
        {
            // Loading runs inside the constructor, so resources for localisationFolder are read as
            // soon as the object is built, with the inherited LoadResources walking the
            // ResourceFiles entries.
            LoadResources(localisationFolder);
        }

        #endregion
    }
}
