// Replacement for MvvmCross written for this project: string key/value bundles (navigation
// parameters and saved state).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace MvvmCross.ViewModels
{
    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }

        void Write(object toStore);

        T Read<T>() where T : new();

        object Read(Type type);
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle()
            : this(new Dictionary<string, string>())
        {
        }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; private set; }

        /// <summary>
        /// Stores each readable public property of the object under its name, as text.
        /// </summary>
        public void Write(object toStore)
        {
            if (toStore == null)
            {
                return;
            }

            if (toStore is IDictionary<string, string> dictionary)
            {
                foreach (var pair in dictionary)
                {
                    Data[pair.Key] = pair.Value;
                }

                return;
            }

            foreach (var property in toStore.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                         .Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                var value = property.GetValue(toStore);
                Data[property.Name] = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public T Read<T>() where T : new()
        {
            return (T)Read(typeof(T));
        }

        /// <summary>
        /// Builds the type and sets each writable public property found in the data.
        /// </summary>
        public object Read(Type type)
        {
            var result = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                         .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                if (!Data.TryGetValue(property.Name, out var text))
                {
                    continue;
                }

                property.SetValue(result, ConvertText(text, property.PropertyType));
            }

            return result;
        }

        private static object ConvertText(string text, Type targetType)
        {
            var underlying = Nullable.GetUnderlyingType(targetType);
            if (text == null)
            {
                return targetType.IsValueType && underlying == null ? Activator.CreateInstance(targetType) : null;
            }

            var type = underlying ?? targetType;
            if (type == typeof(string))
            {
                return text;
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }

            if (type == typeof(Guid))
            {
                return Guid.Parse(text);
            }

            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    public static class MvxBundleExtensionMethods
    {
        public static IDictionary<string, string> SafeGetData(this IMvxBundle bundle)
        {
            return bundle?.Data;
        }

        /// <summary>
        /// The value stored under the key; throws <see cref="KeyNotFoundException"/> when there is
        /// none.
        /// </summary>
        public static string GetValue(this IMvxBundle bundle, string key)
        {
            return bundle.Data[key];
        }
    }
}
