using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JalvaNex.Libraries.Utilities.Attributes;

namespace JalvaNex.Libraries.Utilities.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// True when every bit of value is set in type, e.g. (A | B).Has(A); a zero value is
        /// always held.
        /// </summary>
        public static bool Has<T>(this Enum type, T value)
        {
            var bits = Convert.ToInt64(type);
            var valueBits = Convert.ToInt64(value);
            return (bits & valueBits) == valueBits;
        }

        /// <summary>
        /// The name of the member declared first with this value. Enum.ToString may give any of
        /// the names a value has, so an alias (another name callers use for the same member) would
        /// stand in for it; this never does. A value no member has (combined flags) gives ToString.
        /// </summary>
        public static string GetMemberName(this Enum value)
        {
            return _memberNames.GetOrAdd(value, v => v.GetType().GetTypeInfo().DeclaredFields
                .FirstOrDefault(f => f.IsStatic && f.IsPublic && v.Equals(f.GetValue(null)))?.Name ?? v.ToString());
        }

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<Enum, string> _memberNames = new System.Collections.Concurrent.ConcurrentDictionary<Enum, string>();

        /// <summary>
        /// The value of the member's StringValue, untranslated; the member name when it has none.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            var field = value.GetType().GetTypeInfo().GetDeclaredField(value.GetMemberName());
            var attribute = field?.GetCustomAttribute<StringValueAttribute>(false);
            return attribute == null ? value.GetMemberName() : attribute.Value;
        }

        /// <summary>
        /// The flags of type with those of value set, e.g. A.Add(B) is A | B.
        /// </summary>
        public static T Add<T>(this Enum type, T value)
        {
            return (T)Enum.ToObject(typeof(T), Convert.ToInt64(type) | Convert.ToInt64(value));
        }

        /// <summary>
        /// The flags of type with those of value cleared, e.g. (A | B).Remove(B) is A.
        /// </summary>
        public static T Remove<T>(this Enum type, T value)
        {
            return (T)Enum.ToObject(typeof(T), Convert.ToInt64(type) & ~Convert.ToInt64(value));
        }

        public static int GetIntValue(this Enum value)
        {
            return Convert.ToInt32(value);
        }

        public static IList<T> GetEnumValues<T>(this Type enumType)
        {
            return Enum.GetValues(enumType).Cast<T>().ToList();
        }

        /// <summary>
        /// All members of the enum of value, keyed by the code of their StringValue; a member with
        /// no attribute or no code is keyed by its name.
        /// </summary>
        public static Dictionary<string, Enum> GetAttributeCodeKeyDictionary(this Enum value)
        {
            return GetAttributeKeyDictionary(value, a => a.Code);
        }

        /// <summary>
        /// The members of the enum of value that have a StringValue, keyed by its value; a member
        /// with no attribute has no text and is left out.
        /// </summary>
        public static Dictionary<string, Enum> GetAttributeValueKeyDictionary(this Enum value)
        {
            return GetAttributeKeyDictionary(value, a => a.Value, false);
        }

        private static Dictionary<string, Enum> GetAttributeKeyDictionary(Enum value, Func<StringValueAttribute, string> keySelector, bool keyByName = true)
        {
            var enumType = value.GetType();
            var result = new Dictionary<string, Enum>();

            foreach (var field in enumType.GetTypeInfo().DeclaredFields.Where(f => f.IsStatic && f.IsPublic))
            {
                var member = (Enum)field.GetValue(null);
                var attribute = field.GetCustomAttribute<StringValueAttribute>(false);
                if (attribute == null && !keyByName)
                {
                    continue;
                }
                var key = attribute == null ? field.Name : (keySelector(attribute) ?? field.Name);
                result[key] = member;
            }

            return result;
        }
    }
}
