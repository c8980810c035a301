/*
 * Defines the scanner timeout setting, a numeric configuration measured in seconds that pushes its
 * value to the barcode reader. InitializeAsync fills in the metadata, with a range of 5 to 60 and
 * a default of "15". When a value is loaded from file or passes through the before-set hook, it is
 * sent to the reader's providers under the key "BarcodeTimeout". Clone rebuilds the object with
 * the same dependencies and then copies values across.
 */
using JalvaNex.Plugins.Barcode;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationBarcodeTimeout : ConfigurationNumeric
    {
        #region Protected Properties

        /// <summary>
        /// Barcode
        /// </summary>
        protected IBarcodeReader BarcodeReader { get; }

        #endregion

        #region Constructor


        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationBarcodeTimeout(ConfigurationTypeEnum configType, IBarcodeReader barcodeReader, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
        {
            // A null reader is rejected here, so SetBarcodeTimeoutAsync can use BarcodeReader
            // later without checking it.
            BarcodeReader = barcodeReader ?? throw new ArgumentNullException(nameof(barcodeReader));
        }

        #endregion


        #region Public Methods


        /// <summary>
        /// Initialize Base
        /// </summary>
        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.BarcodeTimeout;
            Order = 15;
            Accessibility = ConfigurationAccessibilityEnum.SuperUser;
            ConfigurationKind = ConfigurationKindEnum.Seconds;
            Description = ConfigurationTypeEnum.BarcodeTimeout.GetStringVal();
            // The bounds are 5 to 60 seconds, and the default "15" lies inside them; Value is a
            // string and is passed unchanged to the reader.
            MaxValue = 60;
            MinValue = 5;
            Value = "15";
            ConfigurationGroup = ConfigurationGroupEnum.Scanner;

            return Task.FromResult(true);
        }

        #endregion

        #region Protected Methods


        /// <summary>
        /// Load config from file
        /// </summary>
        /// <param name="value">Value stored in file</param>
        /// <returns>Task</returns>
        public override async Task OnLoadConfigFromFile(string value)
        {
            // Sends the current Value property rather than the value argument, so the reader
            // receives whatever the setting holds when this runs.
            await SetBarcodeTimeoutAsync(Value);
        }

        /// <summary>
        /// On Before set Config Value
        /// </summary>
        /// <param name="newValue">New value</param>
        /// <param name="configurationBase">reference to configurationBase</param>
        /// <returns>Task</returns>
        public override async Task OnBeforeSetConfigValueAsync(string newValue, ConfigurationBase configurationBase)
        {
            // Forwards newValue, not Value; because SetBarcodeTimeoutAsync catches every
            // exception, a reader failure never surfaces from this override.
            await SetBarcodeTimeoutAsync(newValue);
        }

        private async Task SetBarcodeTimeoutAsync(string value)
        {
            try
            {
                // The dictionary holds a single entry, for example {"BarcodeTimeout": "15"} with
                // the default; any exception from the reader is caught and discarded below.
                await BarcodeReader.ConfigureProvidersAsync(new Dictionary<string, string> { { "BarcodeTimeout", value } });
            }
            catch (Exception)
            {
            }
        }

        public override ConfigurationBase Clone()
        {
            var config = new ConfigurationBarcodeTimeout(ConfigurationType, BarcodeReader, GeneralConfiguration, ParametersManager);
            // The constructor sets only the type and dependencies, so LoadCloneValues is what
            // carries this instance's state onto the copy.
            config.LoadCloneValues(this, config);

            return config;
        }

        #endregion
    }
}
