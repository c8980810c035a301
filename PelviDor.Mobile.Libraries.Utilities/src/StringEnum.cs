/*
 * Resolves the display text and code of enum members. Text comes first from the language binder
 * under the member's resource key, then from its StringValue attribute, then from its name.
 * Attributes found by reflection are kept per enum value in a static dictionary that both lookups
 * share, so later calls skip reflection.
 */
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Attributes;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PelviDor.Mobile.Libraries.Utilities
{
	public static class StringEnum
	{
		/// <summary>
		/// Resolved from the MvvmCross IoC container on every access rather than held in a field.
		/// </summary>
		private static ITextLanguageBinder Resources => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

		private static Dictionary<Enum, StringValueAttribute> _stringValues = new Dictionary<Enum, StringValueAttribute>();

		public static string GetStringValue(Enum value)
		{
			string output = null;
			Type type = value.GetType();
			// A non-empty translation wins and is not cached, so a change of language shows on the
			// next call; a null or empty result falls through to the attribute.
			var resourceString = Resources.GetText(value.GetResourceKey());
			if (!string.IsNullOrEmpty(resourceString))
			{
				return resourceString;
			}

			if (_stringValues.ContainsKey(value))
			{
				output = _stringValues[value].Value;
			}
			else
			{
				FieldInfo fi = type.GetTypeInfo().GetDeclaredField(value.GetMemberName());

				StringValueAttribute[] attrs =
				   fi?.GetCustomAttributes(typeof(StringValueAttribute),
										   false) as StringValueAttribute[];
				if (attrs != null && attrs.Length > 0)
				{
					_stringValues.Add(value, attrs[0]);
					output = attrs[0].Value;
				}
				else
				{
					// With no attribute, the member name is returned and wrapped in a new
					// attribute, so the next call for this value is served from the cache.
					output = value.GetMemberName();
					_stringValues.Add(value, new StringValueAttribute(output));
				}
			}

			return output;
		}

		public static string GetCode(Enum value)
		{
			string output = null;
			Type type = value.GetType();

			if (_stringValues.ContainsKey(value))
			{
				output = _stringValues[value].Code;
			}
			else
			{
				FieldInfo fi = type.GetTypeInfo().GetDeclaredField(value.GetMemberName());
				StringValueAttribute[] attrs =
				   fi?.GetCustomAttributes(typeof(StringValueAttribute),
										   false) as StringValueAttribute[];
				if (attrs != null && attrs.Length > 0)
				{
					_stringValues.Add(value, attrs[0]);
					output = attrs[0].Code;
				}
				else
				{
					output = value.GetMemberName();
					_stringValues.Add(value, new StringValueAttribute(output));
				}
			}

			return output;
		}

		/// <summary>
		/// Every member is keyed by its boxed enum value; of members sharing a value only the first
		/// is kept.
		/// </summary>
		public static Dictionary<Enum, string> GetEnumKeyDictionary(Enum value)
		{
			var enumType = value.GetType();
			var underlyingType = Enum.GetUnderlyingType(enumType);

			var result = new Dictionary<Enum, string>();

			foreach (FieldInfo enumMemberInfo in enumType.GetTypeInfo().DeclaredFields)
			{
				if (!enumMemberInfo.IsStatic || !enumMemberInfo.IsPublic)
					continue;

				// Parsing by field name gives the member's value; GetStringValue then yields its
				// translated text where the binder has one.
				var enumerator = (Enum)Enum.Parse(enumType, enumMemberInfo.Name, false);
				var stringValue = GetStringValue(enumerator);

				if (!result.ContainsKey(enumerator))
					result.Add(enumerator, stringValue);

			}
			return result;
		}
	}
}
