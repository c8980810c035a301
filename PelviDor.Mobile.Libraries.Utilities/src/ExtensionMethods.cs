/*
 * Enum helpers that build translation keys and string tables. The resource key joins the enum type
 * name and the first-declared member name. Text and code lookups are passed to StringEnum, which
 * tries that key first.
 */
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Attributes;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Reflection;
using MvvmCross;
using System.Linq;

namespace PelviDor.Mobile.Libraries.Utilities
{
	public static class ExtensionMethods
	{
		/// <summary>
		/// For a member Red of enum Color the key is "Color_Red"; aliases of one value share the
		/// key of the member declared first.
		/// </summary>
		public static string GetResourceKey(this Enum e)
		{
			return $"{e.GetType().Name}_{e.GetMemberName()}";
		}

		public static string GetStringVal(this Enum e)
		{
			return StringEnum.GetStringValue(e);
		}

		public static string GetCode(this Enum e)
		{
			return StringEnum.GetCode(e);
		}

		public static Dictionary<string, string> GetStringKeyDictionary(this Enum value)
		{
			var enumType = value.GetType();
			var underlyingType = Enum.GetUnderlyingType(enumType);

			var result = new Dictionary<string, string>();

			foreach (FieldInfo enumMemberInfo in enumType.GetTypeInfo().DeclaredFields.Where(f => f.IsStatic && f.IsPublic))
			{
				object enumerator = Enum.Parse(enumType, enumMemberInfo.Name, false);
				var stringValue = ((Enum)enumerator).GetStringVal();
				// Members that share a value parse to equal enums with the same ToString text, so
				// only the first such key is added and Add never meets a duplicate.
				if (!result.ContainsKey(enumerator.ToString()))
					result.Add(enumerator.ToString(), stringValue);

			}
			return result;

		}

		public static Dictionary<Enum, string> GetEnumKeyDictionary(this Enum e)
		{
			return e.GetEnumKeyDictionary(false);
		}

		public static Dictionary<Enum, string> GetEnumKeyDictionary(this Enum e, bool filtered)
		{
			var result = StringEnum.GetEnumKeyDictionary(e);
			var filteredRes = new Dictionary<Enum, string>();

			// Keeps only members all of whose bits are set in e, so a zero-valued member is always
			// kept; with e = A | B, a member C is dropped.
			if (filtered)
			{
				foreach (var kvp in result)
				{
					if (e.Has(kvp.Key))
					{
						filteredRes.Add(kvp.Key, kvp.Value);
					}
				}
				return filteredRes;
			}

			return result;
		}
	}
}
