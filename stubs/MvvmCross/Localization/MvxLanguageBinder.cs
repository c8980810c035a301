// Replacement for MvvmCross written for this project: the texts of one namespace/type for views
// and view models.
using System;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.Exceptions;

namespace MvvmCross.Localization
{
    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);

        string GetText(string entryKey, params object[] args);
    }

    /// <summary>
    /// Reads texts of its namespace and type keys from the registered
    /// <see cref="IMvxTextProvider"/> (resolved on first use).
    /// </summary>
    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string _namespaceName;
        private readonly string _typeName;
        private IMvxTextProvider _cachedTextProvider;

        public MvxLanguageBinder(string namespaceName = null, string typeName = null)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        public MvxLanguageBinder(Type owningObject)
            : this(owningObject.Namespace, owningObject.Name)
        {
        }

        protected IMvxTextProvider TextProvider
        {
            get
            {
                if (_cachedTextProvider != null)
                {
                    return _cachedTextProvider;
                }

                IMvxTextProvider provider = null;
                Mvx.IoCProvider?.TryResolve(out provider);
                _cachedTextProvider = provider;
                return provider;
            }
        }

        public virtual string GetText(string entryKey)
        {
            return GetText(_namespaceName, _typeName, entryKey);
        }

        public virtual string GetText(string entryKey, params object[] args)
        {
            return GetText(_namespaceName, _typeName, entryKey, args);
        }

        protected virtual string GetText(string namespaceKey, string typeKey, string entryKey)
        {
            var provider = TextProvider;
            if (provider == null)
            {
                throw new MvxException("No IMvxTextProvider is registered");
            }

            return provider.GetText(namespaceKey, typeKey, entryKey);
        }

        protected virtual string GetText(string namespaceKey, string typeKey, string entryKey, params object[] args)
        {
            var format = GetText(namespaceKey, typeKey, entryKey);
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }

    /// <summary>
    /// Binds a text: the value is the language binder, the parameter the text's key.
    /// </summary>
    public class MvxLanguageConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IMvxLanguageBinder binder) || parameter == null)
            {
                return null;
            }

            return binder.GetText(parameter.ToString());
        }
    }
}
