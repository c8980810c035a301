/*
 * Per-property mapping settings and the set that holds them for one entity. The attribute carries
 * the target name, type, format, parser type and ignore flag. SyncEntityInfo fills in the original
 * and target PropertyInfo found by reflection. The list keys entries by original property name and
 * builds parser instances from the stored Parser type.
 */
using System;
using System.Reflection;

namespace PelviDor.Mobile.Libraries.Utilities.Sync
{
	[AttributeUsage(AttributeTargets.Property)]
	public class SyncPropertyAttribute : Attribute
	{
		/// <summary>
		/// Empty strings rather than null let SyncEntityInfo call Trim on the target name and leave
		/// the format part of the converter's format string empty by default.
		/// </summary>
		public SyncPropertyAttribute()
		{
			TargetPropertyName = "";
			TargetPropertyFormat = "";
			Ignore = false;
		}

		public bool Ignore { get; set; }
		/// <summary>
		/// Set by SyncEntityInfo to the property's own name, which is also its key in the list.
		/// </summary>
		public string OriginalPropertyName { get; internal set; }
		public string TargetPropertyName { get; set; }
		public Type TargetPropertyType { get; set; }
		public string TargetPropertyFormat { get; set; }
		/// <summary>
		/// A type, not an instance: GetParser creates a new one through its parameterless
		/// constructor on every call and casts it to ISyncTypeConverter.
		/// </summary>
		public Type Parser { get; set; }

		public PropertyInfo OriginalPropertyInfo { get; internal set; }
		public PropertyInfo TargetPropertyInfo { get; internal set; }
		public bool TargetPropertyExists { get; internal set; }

	}

	public class SyncPropertyAttributeList : System.Collections.Generic.IEnumerable<SyncPropertyAttribute>
	{
		public SyncPropertyAttributeList()
		{
			this._syncPropertyAttributes = new System.Collections.Generic.Dictionary<string, SyncPropertyAttribute>();
		}

		public void Add(SyncPropertyAttribute syncProperty)
		{
			// The first entry added for a property name wins; later ones are dropped without
			// error.
			if (_syncPropertyAttributes.ContainsKey(syncProperty.OriginalPropertyName))
			{
				return;
			}

			_syncPropertyAttributes.Add(syncProperty.OriginalPropertyName, syncProperty);
		}

		public bool HasProperty(string propertyName)
		{
			return _syncPropertyAttributes.ContainsKey(propertyName);
		}

		/// <summary>
		/// Name lookups use the dictionary indexer, so an unknown name throws KeyNotFoundException;
		/// HasProperty can check first. The attribute overloads look up the stored entry by
		/// OriginalPropertyName rather than reading the argument.
		/// </summary>
		public bool HasParser(string propertyName)
		{
			return HasParser(_syncPropertyAttributes[propertyName]);
		}

		public bool HasParser(SyncPropertyAttribute syncProperty)
		{
			return _syncPropertyAttributes[syncProperty.OriginalPropertyName].Parser != null;
		}

		public ISyncTypeConverter GetParser(string propertyName)
		{
			return GetParser(_syncPropertyAttributes[propertyName]);
		}

		public ISyncTypeConverter GetParser(SyncPropertyAttribute syncProperty)
		{
			return (ISyncTypeConverter)Activator.CreateInstance(_syncPropertyAttributes[syncProperty.OriginalPropertyName].Parser);
		}

		public Type GetPropertyType(string propertyName)
		{
			return GetPropertyType(_syncPropertyAttributes[propertyName]);
		}

		public Type GetPropertyType(SyncPropertyAttribute syncProperty)
		{
			return _syncPropertyAttributes[syncProperty.OriginalPropertyName].TargetPropertyType;
		}

		public SyncPropertyAttribute this[string propertyName]
		{
			get
			{
				return this._syncPropertyAttributes[propertyName];
			}
		}

		System.Collections.Generic.Dictionary<string, SyncPropertyAttribute> _syncPropertyAttributes;

		public System.Collections.Generic.IEnumerator<SyncPropertyAttribute> GetEnumerator()
		{
			return _syncPropertyAttributes.Values.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _syncPropertyAttributes.Values.GetEnumerator();
		}
	}
}
