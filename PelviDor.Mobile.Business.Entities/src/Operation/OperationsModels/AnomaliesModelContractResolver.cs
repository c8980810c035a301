/*
 * Custom Newtonsoft contract resolver that reshapes the JSON of one IAnomaliesModel.
 * CreateProperties takes the base property list, then runs the anomaly-values step, which either
 * flattens AnomalyValues into top-level fields or lifts its Notes entry out. It then trims fields
 * for MobileOperationMarkTransitModel. Any field it adds returns a fixed value, captured from the
 * model when the list is built.
 */
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels.ContractResolvers;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using JalvaNex.Libraries.Utilities.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class AnomaliesModelContractResolver : BaseContractResolver
    {
        private const string ANOMALYVALUES_PARAMETER_NOTES = "Notes";
        private const string ANOMALYVALUES_PARAMETER_VOLUMESIDS = "VolumesIds";

        /// <summary>
        /// Must not be null, because CreateProperties reads its StateType and AnomalyValues without
        /// a null check.
        /// </summary>
        public IAnomaliesModel AnomaliesModel { get; }

        public AnomaliesModelContractResolver(IAnomaliesModel anomaliesModel)
        {
            AnomaliesModel = anomaliesModel;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);

            // RemoveProperty is asked for VolumesIds only on types that CheckIfAnonymousType
            // accepts.
            if (CheckIfAnonymousType(type))
            {
                RemoveProperty(ANOMALYVALUES_PARAMETER_VOLUMESIDS, properties);
            }

            // Order matters here: the mark-transit step sees the list after the anomaly-values
            // step has already rewritten it.
            ProcessAnomalyValuesDictionary(properties);
            ProcessMarkTransitModel(properties, AnomaliesModel as MobileOperationMarkTransitModel);
            return properties;
        }

        private void ProcessAnomalyValuesDictionary(IList<JsonProperty> properties)
        {
            // Any StateType other than the anomaly string, null included, takes the flatten path.
            // For example, {"Code":"A1","Qty":2} becomes top-level Code and Qty fields, named
            // exactly as the keys, in place of the nested AnomalyValues field.
            if (AnomaliesModel.StateType != StateTypeEnum.Anomaly.GetStringValue())
            {
                // UnderlyingName is the CLR member name, so this lookup works whatever JSON name
                // the naming strategy gave the field.
                JsonProperty anomalyValues = properties.FirstOrDefault(jp => jp.UnderlyingName == "AnomalyValues");

                if (anomalyValues != null)
                {
                    properties.Remove(anomalyValues);

                    if (AnomaliesModel.AnomalyValues != null)
                    {
                        foreach (KeyValuePair<string, object> keyValuePair in AnomaliesModel.AnomalyValues)
                        {
                            properties.Add(CreateNewProperty(keyValuePair));
                        }
                    }

                }
            }
            else
            {
                // FirstOrDefault returns a default pair with a null key when Notes is absent, so
                // tempNotes is null only when the dictionary itself is null.
                KeyValuePair<string, object>? tempNotes = AnomaliesModel.AnomalyValues?.FirstOrDefault(av => av.Key == ANOMALYVALUES_PARAMETER_NOTES);

                if (tempNotes.HasValue)
                {
                    // AnomalyValues is written without Notes from a copy, so the model itself keeps
                    // Notes and a second serialization writes the Notes field again.
                    JsonProperty anomalyValues = properties.FirstOrDefault(jp => jp.UnderlyingName == "AnomalyValues");
                    if (anomalyValues != null)
                    {
                        anomalyValues.ValueProvider = new AnomalyValueProvider(AnomaliesModel.AnomalyValues.Where(av => av.Key != ANOMALYVALUES_PARAMETER_NOTES).ToDictionary(av => av.Key, av => av.Value));
                    }

                    // When there is no Notes key, the name here is null and the whitespace check
                    // leaves the field out. With {"Notes":"late","Code":"A1"}, the output has
                    // AnomalyValues holding only Code, plus a top-level Notes field.
                    JsonProperty nota = CreateNewProperty(tempNotes.Value);

                    if (!string.IsNullOrWhiteSpace(nota.PropertyName))
                    {
                        properties.Add(nota);
                    }
                }
            }
        }

        private void ProcessMarkTransitModel(IList<JsonProperty> properties, MobileOperationMarkTransitModel mobileOperationMarkTransitModel)
        {
            if (mobileOperationMarkTransitModel == null) return;

            // RemoveProperty is called for the flag on every mark-transit model; when the flag is
            // true, it is also called for three more fields.
            RemoveProperty("GeneratedFromAffectedService", properties);

            if (mobileOperationMarkTransitModel.GeneratedFromAffectedService)
            {
                RemoveProperty("AnomalyValues", properties);
                RemoveProperty("AssignmentOperationDescription", properties);
                RemoveProperty("ImagesFileNames", properties);
            }
        }

        /// <summary>
        /// Builds a fixed-value field named by the key. ShouldSerialize always returns true and
        /// Writable is false, so deserialization never sets it.
        /// </summary>
        private JsonProperty CreateNewProperty(KeyValuePair<string, object> keyValuePair)
        {
            return new JsonProperty
            {
                PropertyName = keyValuePair.Key,
                PropertyType = typeof(string),
                DeclaringType = typeof(string),
                ValueProvider = new AnomalyValueProvider(keyValuePair.Value),
                Writable = false,
                Readable = true,
                ShouldSerialize = o => { return true; }
            };
        }

        /// <summary>
        /// Ignores the target and always returns the captured value; SetValue throws
        /// NotSupportedException.
        /// </summary>
        private class AnomalyValueProvider : IValueProvider
        {
            public AnomalyValueProvider(object value)
            {
                Value = value;
            }

            public object Value { get; }

            public object GetValue(object target)
            {
                return Value;
            }

            public void SetValue(object target, object value)
            {
                throw new NotSupportedException();
            }
        }
    }
}
