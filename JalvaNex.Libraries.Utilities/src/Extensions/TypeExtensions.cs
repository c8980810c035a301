/*
 * Reflection helpers that test for Nullable<T> and list properties either declared on one type or
 * collected up its whole base-type chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace JalvaNex.Libraries.Utilities.Extensions
{
    public static class TypeExtensions
    {
        public static bool IsNullable(this Type source)
        {
            // Matches on the generic type name Nullable`1, not on the System.Nullable<> definition
            // itself.
            return source != null &&
                source.GetTypeInfo().IsGenericType && source.Name == "Nullable`1";
        }

        public static IEnumerable<PropertyInfo> GetProperties(this Type source)
        {
            return GetProperties(source, true);
        }

        public static IEnumerable<PropertyInfo> GetProperties(this Type source, bool onlyPublic)
        {
            var typeInfo = source.GetTypeInfo();
            // DeclaredProperties covers only this type's own declarations; with onlyPublic, a
            // property counts if either of its accessors is public.
            var list = onlyPublic ? typeInfo.DeclaredProperties.Where(p => (p.GetMethod != null && p.GetMethod.IsPublic) || (p.SetMethod != null && p.SetMethod.IsPublic)) : typeInfo.DeclaredProperties;
            return list;
        }

        public static IEnumerable<PropertyInfo> GetProperties(this Type source, bool onlyPublic, bool includeInherited)
        {
            if (includeInherited) return source.GetAllProperties(onlyPublic);
            return source.GetProperties(onlyPublic);
        }

        static IEnumerable<PropertyInfo> GetAllProperties(this Type source, bool onlyPublic)
        {
            // Walks from the type up through BaseType until it reaches null, lazily yielding each
            // level's declared properties; an overridden property is yielded once for each type
            // that declares it.
            var type = source;
            while (type != null)
            {
                var props = type.GetProperties(onlyPublic);
                foreach (var member in props)
                    yield return member;

                type = type.GetTypeInfo().BaseType;
            }
        }
    }
}
