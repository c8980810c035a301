/*
 * Base for anomaly detail items. It holds the bindable Type, Visible and Parameter values, and
 * each of them raises a change notification only when the new value differs. It also fills public
 * properties from a settings dictionary by reflection, including properties declared on the
 * derived class, because it looks them up on GetType(). Subclasses supply GetOutput and may
 * override IsValid.
 */
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
    public abstract class ALVIVODetailItem : Model
    {
        private ALVIVODetailItemTypeEnum _type;
        public Action OnSetValue { get; set; } = null;
        public ALVIVODetailItemTypeEnum Type
        {
            get => _type;
            set
            {
                if (_type != value)
                {
                    _type = value;
                    RaisePropertyChanged(() => Type);
                }
            }
        }

        public abstract IEnumerable<AnomalyItemOutput> GetOutput();

        private bool _visible = true;
        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    RaisePropertyChanged(() => Visible);
                }
            }
        }

        private string _parameter;
        public string Parameter
        {
            get => _parameter;
            set
            {
                if (_parameter != value)
                {
                    _parameter = value;
                    RaisePropertyChanged(() => Parameter);
                }
            }
        }

        public string AnomalyType { get; }

        /// <summary>
        /// Keys must match a property name exactly, case included, so a "type" key sets nothing
        /// while "Visible" = "false" sets Visible. Enums are parsed by member name, and other types
        /// go through Convert.ChangeType. An unparsable value throws, and so does a key naming a
        /// property without a setter, such as AnomalyType. Keys that match no property are ignored,
        /// and a null settings throws.
        /// </summary>
        public ALVIVODetailItem(string anomalyType, Dictionary<string, string> settings)
        {
            AnomalyType = anomalyType ?? throw new ArgumentNullException(nameof(anomalyType));
            foreach (var setting in settings)
            {
                var propertyInfo = GetType().GetProperty(setting.Key);
                if (propertyInfo != null)
                {
                    if (propertyInfo.PropertyType.IsEnum)
                    {
                        propertyInfo.SetValue(this, Enum.Parse(propertyInfo.PropertyType, setting.Value));
                    }
                    else
                    {
                        propertyInfo.SetValue(this, Convert.ChangeType(setting.Value, propertyInfo.PropertyType));
                    }
                }
            }
        }

        /// <summary>
        /// Always true here; subclasses can override it with their own check.
        /// </summary>
        public virtual bool IsValid()
        {
            return true;
        }
    }
}
