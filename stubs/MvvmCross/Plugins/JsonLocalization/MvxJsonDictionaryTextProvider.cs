// Replacement for MvvmCross written for this project (plugin MvvmCross.Plugin.JsonLocalization):
// texts loaded from JSON files { "name": "text", ... } of the app's resources.
using System.Collections.Generic;
using System.IO;
using MvvmCross.Base;
using MvvmCross.Localization;

namespace MvvmCross.Plugin.JsonLocalization
{
    public interface IMvxJsonDictionaryTextLoader
    {
        void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath);

        void LoadJsonFromText(string namespaceKey, string typeKey, string rawJson);
    }

    public abstract class MvxJsonDictionaryTextProvider : MvxDictionaryTextProvider, IMvxJsonDictionaryTextLoader
    {
        protected MvxJsonDictionaryTextProvider(bool maskErrors = true)
            : base(maskErrors)
        {
        }

        protected IMvxJsonConverter JsonConvert => Mvx.IoCProvider.Resolve<IMvxJsonConverter>();

        public abstract void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath);

        /// <summary>
        /// Adds (or replaces) each entry of the JSON object under the namespace and type keys.
        /// </summary>
        public void LoadJsonFromText(string namespaceKey, string typeKey, string rawJson)
        {
            var entries = JsonConvert.DeserializeObject<Dictionary<string, string>>(rawJson);
            if (entries == null)
            {
                return;
            }

            foreach (var entry in entries)
            {
                AddOrReplace(namespaceKey, typeKey, entry.Key, entry.Value);
            }
        }
    }

    /// <summary>
    /// Reads the JSON files through the registered <see cref="IMvxResourceLoader"/>.
    /// </summary>
    public class MvxContentJsonDictionaryTextProvider : MvxJsonDictionaryTextProvider
    {
        public MvxContentJsonDictionaryTextProvider(bool maskErrors = true)
            : base(maskErrors)
        {
        }

        protected IMvxResourceLoader ResourceLoader => Mvx.IoCProvider.Resolve<IMvxResourceLoader>();

        public override void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath)
        {
            var json = ResourceLoader.ResourceExists(resourcePath) ? ResourceLoader.GetTextResource(resourcePath) : null;
            if (string.IsNullOrEmpty(json))
            {
                throw new FileNotFoundException("Unable to find resource file " + resourcePath, resourcePath);
            }

            LoadJsonFromText(namespaceKey, typeKey, json);
        }
    }
}
