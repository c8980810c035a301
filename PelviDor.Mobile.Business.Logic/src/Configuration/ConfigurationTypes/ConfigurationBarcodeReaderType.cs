/*
 * Registers a read-only barcode reader entry in the misc group and pushes settings to the resolved
 * IBarcodeReader around a user session. At login, the SetConfigOnUserLoginAsync hook sends the
 * full parameter set, while ConfigureBarcodeProvidersOnLogoffAsync sends only KeepConnectionAlive
 * set to false. InitializeAsync sets no Options and no Value, so the entry carries only its type,
 * order, kind, description and group.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Plugins.Barcode;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationBarcodeReaderType : ConfigurationList
    {
        #region Constructors
        public ConfigurationBarcodeReaderType(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
        {
        }
        #endregion

        #region Interface Methods
        public override async Task SetConfigOnUserLoginAsync()
        {
            // Awaited so that a failure in provider configuration surfaces from the login hook.
            await ConfigureBarcodeProvidersOnLoginAsync();
        }
        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.BarcodeReader;
            Order = 7;
            Accessibility = Entities.Configuration.ConfigurationAccessibilityEnum.ReadOnly;
            ConfigurationKind = Entities.Configuration.ConfigurationKindEnum.RadioButtonList;
            Description = ExtensionMethods.GetStringVal(ConfigurationTypeEnum.BarcodeReader);
            ConfigurationGroup = Entities.Configuration.ConfigurationGroupEnum.MiscGroup;
            return Task.FromResult(true);
        }
        #endregion

        #region Public Methods
        private Task ConfigureBarcodeProvidersOnLoginAsync()
        {
            // All values are passed as strings; for example, MaxConnectRetries is sent as "1" and
            // KeepConnectionAlive as "true".
            var additionParameters = new Dictionary<string, string> {
                    { "IntentFilteractionname", "pelvidor.droid.barcode.RECVR" },
                    { "ProfileName", "pelvidor" },
                    { "KeepConnectionAlive", "true" },
                    { "MaxConnectRetries", "1" },
                    { "AimType", "3" }
                };

            // The reader is resolved at call time, so it has to be registered in the IoC container
            // before login.
            return Mvx.IoCProvider.Resolve<IBarcodeReader>().ConfigureProvidersAsync(additionParameters);
        }

        public Task ConfigureBarcodeProvidersOnLogoffAsync()
        {
            // Only the keep-alive flag is sent, and the other values passed at login are not reset
            // here.
            var additionParameters = new Dictionary<string, string> {
                    { "KeepConnectionAlive", "false" }
                };

            return Mvx.IoCProvider.Resolve<IBarcodeReader>().ConfigureProvidersAsync(additionParameters);
        }
        #endregion
    }
}
