// Replacement for MvvmCross written for this project (plugin MvvmCross.Plugin.JsonLocalization):
// loading the app's text files, per language folder.
using System.Collections.Generic;
using System.IO;
using MvvmCross.Localization;
using MvvmCross.Logging;

namespace MvvmCross.Plugin.JsonLocalization
{
    public interface IMvxTextProviderBuilder
    {
        IMvxTextProvider TextProvider { get; }

        void LoadResources(string whichLocalisationFolder);
    }

    /// <summary>
    /// Loads each of <see cref="ResourceFiles"/> (type key → file name) from
    /// "root/file.json" (no language folder, done by the constructor) or
    /// "root/language/file.json"; a missing file is skipped.
    /// </summary>
    public abstract class MvxTextProviderBuilder : IMvxTextProviderBuilder
    {
        private readonly string _generalNamespaceKey;
        private readonly string _rootFolderForResources;
        private readonly IMvxJsonDictionaryTextLoader _textLoader;

        protected MvxTextProviderBuilder(string generalNamespaceKey, string rootFolderForResources)
            : this(generalNamespaceKey, rootFolderForResources, new MvxContentJsonDictionaryTextProvider())
        {
        }

        protected MvxTextProviderBuilder(string generalNamespaceKey, string rootFolderForResources, IMvxJsonDictionaryTextLoader textLoader)
        {
            _generalNamespaceKey = generalNamespaceKey;
            _rootFolderForResources = rootFolderForResources;
            _textLoader = textLoader;
            LoadResources(string.Empty);
        }

        public IMvxTextProvider TextProvider => (IMvxTextProvider)_textLoader;

        protected IMvxJsonDictionaryTextLoader TextLoader => _textLoader;

        protected string GeneralNamespaceKey => _generalNamespaceKey;

        protected string ResourcesRootFolder => _rootFolderForResources;

        /// <summary>
        /// This stub gives an empty map by default, so a subclass that does not override it loads
        /// nothing; in MvvmCross this property is abstract, so every builder must supply its own
        /// map.
        /// </summary>
        protected virtual IDictionary<string, string> ResourceFiles => new Dictionary<string, string>();

        public virtual void LoadResources(string whichLocalisationFolder)
        {
            foreach (var resourceFile in ResourceFiles)
            {
                var path = GetResourceFilePath(whichLocalisationFolder, resourceFile.Value);
                try
                {
                    _textLoader.LoadJsonFromResource(_generalNamespaceKey, resourceFile.Key, path);
                }
                catch (FileNotFoundException)
                {
                    IMvxLogProvider logProvider = null;
                    if (Mvx.IoCProvider?.TryResolve(out logProvider) == true)
                    {
                        logProvider.GetLogFor("MvxTextProviderBuilder").Trace("Language file could not be loaded: {0}", path);
                    }
                }
            }
        }

        protected virtual string GetResourceFilePath(string whichLocalisationFolder, string whichFile)
        {
            return string.IsNullOrEmpty(whichLocalisationFolder)
                ? $"{_rootFolderForResources}/{whichFile}.json"
                : $"{_rootFolderForResources}/{whichLocalisationFolder}/{whichFile}.json";
        }
    }

    /// <summary>
    /// The plugin: the JSON text files need the JSON converter.
    /// </summary>
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            if (Mvx.IoCProvider.TryResolve(out IMvxPluginManager pluginManager))
            {
                pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.Json.Plugin>();
            }
            else if (!Mvx.IoCProvider.CanResolve<MvvmCross.Base.IMvxJsonConverter>())
            {
                new MvvmCross.Plugin.Json.Plugin().Load();
            }
        }
    }
}
