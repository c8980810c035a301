/*
 * Builds the reflection map used to copy one class's properties onto another type.
 * SyncEntityAttribute names the target type. SyncEntityInfo reads it and pairs each property with
 * a SyncPropertyAttribute that points at a target property. SyncEntityInfoList is a process-wide
 * registry of these maps keyed by type name, and converters take their map from it.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Linq;
using System.Reflection;

namespace PelviDor.Mobile.Libraries.Utilities.Sync
{
	[AttributeUsage(AttributeTargets.Class)]
	public class SyncEntityAttribute : Attribute
	{
		public SyncEntityAttribute()
		{
		}

		public SyncEntityAttribute(ISyncTypeConverter parser)
		{
		}

		public Type EntityType { get; set; }
		public Type Parser { get; set; }
	}

	public class SyncEntityInfo
	{
		public SyncPropertyAttributeList SyncProperties { get; set; }
		public SyncEntityAttribute SyncEntity { get; set; }

		public SyncEntityInfo()
		{
			this.SyncProperties = new SyncPropertyAttributeList();
		}

		public SyncEntityInfo(Type entityType) : this()
		{
			LoadEntityInformation(entityType);
		}

		private void LoadEntityInformation(Type entityType)
		{
			// Only an attribute of exactly this type counts, not a subclass; with none, SyncEntity
			// is null, no targets are looked up and every TargetPropertyExists stays false.
			SyncEntityAttribute syncEntityAttribute = entityType.GetTypeInfo()
									   .GetCustomAttributes(true)
									   .Where(a => a.GetType().Equals(typeof(SyncEntityAttribute)))
									   .FirstOrDefault() as SyncEntityAttribute;

			SyncEntity = syncEntityAttribute;

			//Entities' properties
			foreach (PropertyInfo property in entityType.GetProperties(false, false))
			{
				//Sync Attribute
				var propertyAttrib = property.GetCustomAttributes(true)
												 .Where(e => e.GetType().Equals(typeof(SyncPropertyAttribute)))
												 .FirstOrDefault() as SyncPropertyAttribute;
				if (propertyAttrib != null)
				{
					// A blank or whitespace target name falls back to the property's own name,
					// written into the attribute instance in place.
					if (propertyAttrib.TargetPropertyName.Trim() == "")
					{
						propertyAttrib.TargetPropertyName = property.Name;
					}

					if (propertyAttrib.TargetPropertyType == null)
					{
						propertyAttrib.TargetPropertyType = property.PropertyType;
					}

				}
				else
				{
					// Unmarked properties are still mapped by their own name and type, so the
					// attribute is only needed to rename, retype, ignore or attach a parser.
					propertyAttrib = new SyncPropertyAttribute
					{
						Parser = null,
						TargetPropertyName = property.Name,
						TargetPropertyType = property.PropertyType
					};
				}
				propertyAttrib.OriginalPropertyName = property.Name;
				propertyAttrib.OriginalPropertyInfo = property;

				//Target

				if (SyncEntity != null)
				{
					// The target is matched by name among EntityType's public properties; with no
					// match TargetPropertyExists is false and the converter skips it.
					PropertyInfo targetPropertyInfo = SyncEntity.EntityType.GetProperties()
													 .Where(prop => prop.Name == propertyAttrib.TargetPropertyName)
													 .FirstOrDefault();

					propertyAttrib.TargetPropertyExists = targetPropertyInfo != null;
					propertyAttrib.TargetPropertyInfo = targetPropertyInfo;
				}
				SyncProperties.Add(propertyAttrib);
			}
		}
	}

	public class SyncEntityInfoList : System.Collections.Generic.IEnumerable<SyncEntityInfo>
	{
		private System.Collections.Generic.Dictionary<string, SyncEntityInfo> _syncEntitiesInfo;
		/// <summary>
		/// The private constructor makes this the only instance; keys are simple type names,
		/// without namespace.
		/// </summary>
		public static SyncEntityInfoList Instance = new SyncEntityInfoList();

		private SyncEntityInfoList()
		{
			this._syncEntitiesInfo = new System.Collections.Generic.Dictionary<string, SyncEntityInfo>();
		}

		public void Add(string key, SyncEntityInfo syncEntityInfo)
		{
			// Adding an existing key replaces the earlier entry instead of throwing.
			if (_syncEntitiesInfo.ContainsKey(key))
			{
				_syncEntitiesInfo[key] = syncEntityInfo;
				return;
			}

			_syncEntitiesInfo.Add(key, syncEntityInfo);
		}

		public SyncEntityInfo GetSyncEntityInfoForType(Type type)
		{
			return GetSyncEntityInfoForTypeName(type.Name);
		}

		public SyncEntityInfo GetSyncEntityInfoForTypeName(string typeName)
		{
			if (_syncEntitiesInfo.ContainsKey(typeName))
			{
				return _syncEntitiesInfo[typeName];
			}
			return null;
		}

		public System.Collections.Generic.IEnumerator<SyncEntityInfo> GetEnumerator()
		{
			return _syncEntitiesInfo.Values.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _syncEntitiesInfo.Values.GetEnumerator();
		}
	}
}
