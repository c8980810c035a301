/*
 * Base class that copies an origin object's properties onto a target object, using the map
 * registered for the origin type. The constructor fetches that map from SyncEntityInfoList, so the
 * origin type must be registered before a converter is built, or _syncEntityInfo is null.
 * GetTargetObjectFromAttributes walks each mapped property that has a target and is not ignored.
 * Each value either goes to the property's parser or is converted with Convert.ChangeType.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Globalization;
using System.Reflection;

namespace PelviDor.Mobile.Libraries.Utilities.Sync
{
	public abstract class SyncTypeConverter<TOriginType, TTargetType> : ISyncTypeConverter<TOriginType, TTargetType>
	{
		protected SyncEntityInfo _syncEntityInfo;
		private readonly bool _useEnumParsersOnly;

		public abstract TTargetType GetTargetObject(TOriginType originObject);

		public abstract TTargetType Parse(TOriginType value);

		public SyncTypeConverter()
		{
			_syncEntityInfo = SyncEntityInfoList.Instance.GetSyncEntityInfoForType(typeof(TOriginType));
		}

		/// <summary>
		/// With this flag set, a property's parser is used only when the target property is an
		/// enum; other properties take the Convert path.
		/// </summary>
		public SyncTypeConverter(bool useEnumParsersOnly) : this()
		{
			_useEnumParsersOnly = useEnumParsersOnly;
		}

		public virtual void GetTargetObjectFromAttributes(TTargetType targetObject, TOriginType originObject)
		{
			foreach (SyncPropertyAttribute item in _syncEntityInfo.SyncProperties)
			{
				if (item.TargetPropertyExists && !item.Ignore)
				{
					ParseOriginProperty(targetObject, originObject, item.OriginalPropertyInfo);

				}
			}

		}

		public virtual void ParseOriginProperty(TTargetType targetObject, TOriginType originObject, PropertyInfo property)
		{
			if (!_syncEntityInfo.SyncProperties.HasProperty(property.Name))
			{
				return;
			}

			// A null origin value leaves the target untouched, and any exception while reading,
			// converting or setting is swallowed, so one failing property does not stop the rest.
			try
			{
				object originValue = property.GetValue(originObject, null);

				if (originValue == null)
				{
					return;
				}

				if (_syncEntityInfo.SyncProperties[property.Name].TargetPropertyExists)
				{
					var targetProperty = _syncEntityInfo.SyncProperties[property.Name].TargetPropertyInfo;
					ParseOriginProperty(targetObject, originObject, originValue, targetProperty, _syncEntityInfo.SyncProperties[property.Name]);
				}

			}
			catch (Exception)
			{

			}

		}

		private void ParseOriginProperty(TTargetType targetObject, TOriginType originObject, object originValue, PropertyInfo targetProperty, SyncPropertyAttribute propertyAttribute)
		{
			object targetValue = null;
			var hasProperty = _syncEntityInfo.SyncProperties.HasParser(propertyAttribute);

			if (_useEnumParsersOnly && !targetProperty.PropertyType.GetTypeInfo().IsEnum)
				hasProperty = false;

			if (hasProperty)
			{
				targetValue = _syncEntityInfo.SyncProperties.GetParser(propertyAttribute)
													.Parse(originValue);
			}
			else
			{

				try
				{
					// For nullable target types the value is converted to the underlying type only when the
					// underlying types match; otherwise targetValue stays null and the target is set to null.
					if (propertyAttribute.TargetPropertyType.IsNullable())
					{
						Type underlyingType = Nullable.GetUnderlyingType(propertyAttribute.TargetPropertyType);
						if (underlyingType == targetProperty.PropertyType)
						{
							// An origin already of the underlying type is used as is; otherwise it
							// is converted in the current culture, e.g. an int 5 into a long 5.
							targetValue = originValue.GetType() == underlyingType ? originValue : Convert.ChangeType(originValue, underlyingType, CultureInfo.CurrentCulture);
						}
						else
						{
							// Here the target property is itself nullable; a value is set only
							// when both nullable types wrap the same underlying type, as int? to
							// int?.
							if (targetProperty.PropertyType.IsNullable())
							{
								Type targetUnderlyingType = Nullable.GetUnderlyingType(targetProperty.PropertyType);
								if (underlyingType == targetUnderlyingType)
								{
									targetValue = originValue.GetType() == underlyingType ? originValue : Convert.ChangeType(originValue, underlyingType, CultureInfo.CurrentCulture);
								}
							}
						}
					}
					else
					{

						if (propertyAttribute.TargetPropertyType == typeof(string))
						{
							// A string target is first formatted with TargetPropertyFormat, e.g.
							// "0.00" turns 3.5 into "3.50" in the current culture; an empty format
							// gives the plain text.
							targetValue = Convert.ChangeType(String.Format("{0:" + propertyAttribute.TargetPropertyFormat + "}", originValue), propertyAttribute.TargetPropertyType, CultureInfo.CurrentCulture);
						}
						else
						{
							targetValue = Convert.ChangeType(originValue, propertyAttribute.TargetPropertyType, CultureInfo.CurrentCulture);
						}
					}
				}
				catch
				{
					// When conversion throws, the value's ToString text is converted instead; if
					// that throws too, the caller's catch leaves the target unchanged.
					targetValue = Convert.ChangeType(originValue.ToString(), propertyAttribute.TargetPropertyType, CultureInfo.CurrentCulture);
				}
			}

			targetProperty.SetValue(targetObject, targetValue, null);
		}

		/// <summary>
		/// Non-generic entry used through ISyncTypeConverter, as GetParser returns it; the cast
		/// throws InvalidCastException when value is not a TOriginType.
		/// </summary>
		public object Parse(object value)
		{
			TOriginType val = (TOriginType)value;
			return this.Parse(val);
		}
	}


	public interface ISyncTypeConverter<TOriginType, TTargetType> : ISyncTypeConverter
	{
		TTargetType Parse(TOriginType value);
	}

	public interface ISyncTypeConverter
	{
		object Parse(object value);
	}
}
