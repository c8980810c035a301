// Replacement for MvvmCross written for this project: localized texts.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MvvmCross.Localization
{
    /// <summary>
    /// Texts by (namespace key, type key, name).
    /// </summary>
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);

        string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs);

        bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name);

        bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name, params object[] formatArgs);
    }

    public abstract class MvxTextProvider : IMvxTextProvider
    {
        public abstract string GetText(string namespaceKey, string typeKey, string name);

        public string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs)
        {
            var format = GetText(namespaceKey, typeKey, name);
            return formatArgs == null || formatArgs.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, formatArgs);
        }

        public abstract bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name);

        public bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name, params object[] formatArgs)
        {
            if (!TryGetText(out textValue, namespaceKey, typeKey, name))
            {
                return false;
            }

            if (formatArgs != null && formatArgs.Length > 0)
            {
                textValue = string.Format(CultureInfo.CurrentCulture, textValue, formatArgs);
            }

            return true;
        }
    }

    /// <summary>
    /// Texts kept in a dictionary. A missing text gives its name when errors are masked, else
    /// throws <see cref="KeyNotFoundException"/>.
    /// </summary>
    public abstract class MvxDictionaryTextProvider : MvxTextProvider
    {
        private readonly Dictionary<string, string> _entries = new Dictionary<string, string>();

        protected MvxDictionaryTextProvider(bool maskErrors)
        {
            MaskErrors = maskErrors;
        }

        public bool MaskErrors { get; set; }

        public override string GetText(string namespaceKey, string typeKey, string name)
        {
            if (TryGetText(out var value, namespaceKey, typeKey, name))
            {
                return value;
            }

            if (MaskErrors)
            {
                return name;
            }

            throw new KeyNotFoundException("Could not find text lookup for " + MakeLookupKey(namespaceKey, typeKey, name));
        }

        public override bool TryGetText(out string textValue, string namespaceKey, string typeKey, string name)
        {
            lock (_entries)
            {
                return _entries.TryGetValue(MakeLookupKey(namespaceKey, typeKey, name), out textValue);
            }
        }

        protected void AddOrReplace(string namespaceKey, string typeKey, string name, string value)
        {
            lock (_entries)
            {
                _entries[MakeLookupKey(namespaceKey, typeKey, name)] = value;
            }
        }

        protected static string MakeLookupKey(string namespaceKey, string typeKey, string name)
        {
            return $"{namespaceKey}|{typeKey}|{name}";
        }
    }
}
