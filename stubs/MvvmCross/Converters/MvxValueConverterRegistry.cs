// Replacement for MvvmCross written for this project: the converters bindings find by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverterLookup
    {
        IMvxValueConverter Find(string converterName);
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterLookup, IMvxValueConverterRegistry
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            lock (_converters)
            {
                _converters[name] = converter;
            }
        }

        public IMvxValueConverter Find(string converterName)
        {
            if (string.IsNullOrEmpty(converterName))
            {
                return null;
            }

            lock (_converters)
            {
                _converters.TryGetValue(converterName, out var converter);
                return converter;
            }
        }
    }

    public static class MvxValueConverterRegistryExtensions
    {
        /// <summary>
        /// Registers every public concrete converter class of the assembly (with a parameterless
        /// constructor) under its name without the "ValueConverter" or "Converter" ending, and the
        /// converters held in public static fields of static classes under the field's name.
        /// </summary>
        public static void AddOrOverwriteFrom(this IMvxValueConverterRegistry registry, Assembly assembly)
        {
            foreach (var type in SafeGetTypes(assembly))
            {
                if (type.IsAbstract && type.IsSealed)
                {
                    foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static)
                                 .Where(f => typeof(IMvxValueConverter).IsAssignableFrom(f.FieldType)))
                    {
                        if (field.GetValue(null) is IMvxValueConverter held)
                        {
                            registry.AddOrOverwrite(field.Name, held);
                        }
                    }

                    continue;
                }

                if (!type.IsPublic || type.IsAbstract || type.IsGenericTypeDefinition
                    || !typeof(IMvxValueConverter).IsAssignableFrom(type)
                    || type.GetConstructor(Type.EmptyTypes) == null)
                {
                    continue;
                }

                registry.AddOrOverwrite(ConverterName(type), (IMvxValueConverter)Activator.CreateInstance(type));
            }
        }

        public static string ConverterName(Type type)
        {
            var name = type.Name;
            foreach (var ending in new[] { "ValueConverter", "Converter" })
            {
                if (name.Length > ending.Length && name.EndsWith(ending, StringComparison.Ordinal))
                {
                    return name.Substring(0, name.Length - ending.Length);
                }
            }

            return name;
        }

        private static IEnumerable<Type> SafeGetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null);
            }
        }
    }
}
