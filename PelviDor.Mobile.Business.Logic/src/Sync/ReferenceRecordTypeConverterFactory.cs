/*
 * Maps short string codes to sync type converter classes and hands out one cached converter object
 * per class. A lazily created singleton holds a fixed code-to-type table, built in the
 * constructor, and a cache that starts empty. GetTypeConverter lowercases the code and looks up
 * the type. It creates the converter on first request and returns that same object afterwards.
 */
using System;
using System.Collections.Generic;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    public class ReferenceRecordTypeConverterFactory
    {
        /// <summary>
        /// Every key is lowercase, which the lookup relies on because it lowercases its input.
        /// Codes such as "s", "sp" and "spv" are separate entries matched exactly, not by prefix.
        /// </summary>
        private Dictionary<string, Type> _referenceRecordTypes;
        /// <summary>
        /// Cache keyed by converter type, so each converter class is instantiated at most once per
        /// factory.
        /// </summary>
        private Dictionary<Type, ISyncTypeConverter> _referenceRecordInstances;

        private static ReferenceRecordTypeConverterFactory _instance;

        /// <summary>
        /// Private, so the only instance is the one created through Instance.
        /// </summary>
        private ReferenceRecordTypeConverterFactory()
        {
            _referenceRecordTypes = new Dictionary<string, Type> {
                { "s", typeof(ServiceCategoryTypeConverter) },
                { "t", typeof(ServiceTypeCategoryTypeConverter) },
                { "i", typeof(IssueTypeTypeConverter) },
                { "u", typeof(CredentialsTypeConverter) },
                { "f", typeof(UsualExpressionsTypeConverter) },
                { "p", typeof(ParametersTypeConverter) },
                { "o", typeof(OperationTypeConverter) },
                { "r", typeof(ServiceReturnTypeConverter) },
                { "d", typeof(RegionalSettingsConverter) },
                { "up", typeof(ProfileParameterConverter) },
                { "tr", typeof(ReceiverTypeConverter) },
                { "a", typeof(AssistantConverter) },
                { "ai", typeof(InstructionConverter) },
                { "as", typeof(StepTypeConverter) },
                { "ac", typeof(AssistantCaptureTypeConverter) },
                { "dc", typeof(DeviceModelConfigurationTypeConverter) },
                { "ps", typeof(PreClassifyServicesTypeConverter) },
                { "ts", typeof(ServiceTypeTypeConverter) },
                { "tv", typeof(VehicleTypeTypeConverter) },
                { "pl", typeof(PlatformTypeConverter)},
                { "sta",typeof(Converters.StatesConverter)},
                {"sp",typeof(Converters.StateParametersConverter)},
                {"spv",typeof(Converters.StateParameterValuesConverter)},
                {"pc",typeof(PointCornersTypeConverter)},
                {"pcs",typeof(PointCornerStatesTypeConverter)},
                {"sl",typeof(ServiceListDefinitionTypeConverter)},
                { "slc", typeof(ServiceListConfigTypeConverter) }
            };

            _referenceRecordInstances = new Dictionary<Type, ISyncTypeConverter>();
        }

        public static ReferenceRecordTypeConverterFactory Instance
        {
            // Built on the first access to Instance and reused on every later access.
            get { return _instance ?? (_instance = new ReferenceRecordTypeConverterFactory()); }
        }

        /// <summary>
        /// Gets the type converter associated to a given <paramref name="type"/>.
        /// </summary>
        public ISyncTypeConverter GetTypeConverter(string type)
        {
            // Lowercasing makes the lookup case-insensitive: "UP" becomes "up" and resolves to
            // ProfileParameterConverter. An unknown code throws, and a null code fails at ToLower.
            if (!_referenceRecordTypes.ContainsKey(type.ToLower()))
            {
                throw new InvalidOperationException(
                    $"The reference record of type '{type}' does not exist.");
            }

            var etlRecordType = _referenceRecordTypes[type.ToLower()];

            if (!_referenceRecordInstances.ContainsKey(etlRecordType))
            {
                // Activator.CreateInstance needs a public parameterless constructor on the
                // converter class, and the result is cast to ISyncTypeConverter.
                _referenceRecordInstances.Add(etlRecordType,
                    (ISyncTypeConverter) Activator.CreateInstance(etlRecordType));
            }

            // Later calls with any casing of the same code return this cached object.
            return _referenceRecordInstances[etlRecordType];
        }
    }
}
