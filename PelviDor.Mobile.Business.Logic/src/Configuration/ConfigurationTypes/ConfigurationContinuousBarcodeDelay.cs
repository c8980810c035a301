/*
 * Defines the delay between scans as an integer setting in the scanner group and forwards it to
 * the barcode reader. InitializeAsync sets a range of 100 to 2000 and a default of "500". Loading
 * from file and the before-set hook both send the value through ConfigureProvidersAsync under the
 * key "DelayBetweenScans". Unlike the timeout setting, this class does not catch reader
 * exceptions, so they reach the caller of either hook.
 */
using JalvaNex.Plugins.Barcode;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationContinuousBarcodeDelay : ConfigurationNumeric
    {
        #region Protected Properties

        /// <summary>
        /// Barcode Reader
        /// </summary>
        protected IBarcodeReader BarcodeReader { get; }

        #endregion

        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        public ConfigurationContinuousBarcodeDelay(ConfigurationTypeEnum configType, IBarcodeReader barcodeReader, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
        {
            // Rejects a null reader up front, because both hooks dereference BarcodeReader without
            // checking it.
            BarcodeReader = barcodeReader ?? throw new ArgumentNullException(nameof(barcodeReader));
        }

        #endregion

        public override ConfigurationBase Clone()
        {
            // Only the type and dependencies go through the constructor; LoadCloneValues then
            // copies the remaining state from this instance.
            var config = new ConfigurationContinuousBarcodeDelay(ConfigurationType, BarcodeReader, GeneralConfiguration, ParametersManager);
            config.LoadCloneValues(this, config);

            return config;
        }

        #region public Methods

        /// <summary>
        /// Initialize Base
        /// </summary>
        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.ContinuousBarcodeDelay;
            Order = 5;
            Accessibility = ConfigurationAccessibilityEnum.SuperUser;
            ConfigurationKind = ConfigurationKindEnum.Integer;
            Description = ConfigurationTypeEnum.ContinuousBarcodeDelay.GetStringVal();
            // Bounds are 100 to 2000 with a default of 500; ConfigurationKind is Integer rather
            // than Seconds, so no unit is attached.
            MaxValue = 2000;
            MinValue = 100;
            Value = "500";
            ConfigurationGroup = ConfigurationGroupEnum.Scanner;

            return Task.FromResult(true);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Load Config from file
        /// </summary>
        /// <param name="value"> Value stored in file</param>
        public override Task OnLoadConfigFromFile(string value)
        {
            // Returns the reader's task directly without awaiting it, so a synchronous throw from
            // ConfigureProvidersAsync escapes this call itself, while a fault inside the task
            // appears only when the caller awaits it.
            return SetDelayBetweenScansAsync(Value);
        }

        /// <summary>
        /// On Before set Config Value
        /// </summary>
        public override Task OnBeforeSetConfigValueAsync(string newValue, ConfigurationBase configurationBase)
        {
            // Passes the incoming newValue, not the stored Value, to the reader.
            return SetDelayBetweenScansAsync(newValue);
        }

        private Task SetDelayBetweenScansAsync(string value)
        {
            // With the default, for example, the reader receives {"DelayBetweenScans": "500"}.
            return BarcodeReader.ConfigureProvidersAsync(new Dictionary<string, string> { { "DelayBetweenScans", value } });
        }

        #endregion

    }
}
