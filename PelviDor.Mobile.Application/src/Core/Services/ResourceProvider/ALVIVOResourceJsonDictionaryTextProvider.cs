/*
 * Loads localized texts from JSON dictionaries through the MvvmCross JSON localization plugin, and
 * turns any exception during a lookup into an empty string.
 */
using MvvmCross.Plugin.JsonLocalization;

namespace PelviDor.Mobile.Application.Core.Services.ResourceProvider
{
    public class ALVIVOResourceJsonDictionaryTextProvider : MvxContentJsonDictionaryTextProvider
    {
        public ALVIVOResourceJsonDictionaryTextProvider() : base(false)
        {
        }

        public override string GetText(string namespaceKey, string typeKey, string name)
        {
            try
            {
                return base.GetText(namespaceKey, typeKey, name);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
