/*
 * Manages the configuration entry that holds the user's frequent menus as a comma-separated list
 * of menu ids. Initialization leaves options and value empty. At login the options are filled from
 * the menu options provider and the value from the profile's default menus. A cleared value is
 * stored as a sentinel string, so later reads can tell a deliberately empty selection from one
 * that was never set: a blank stored value falls back to the defaults, the sentinel yields no
 * menus, and anything else is used as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationFrequentMenus : ConfigurationList
    {
        private const string _frequentMenusConfigValueSeparator = ",";
        /// <summary>
        /// Sentinel stored in place of an empty selection, so that an empty selection is not
        /// mistaken for an unset value and replaced by the defaults.
        /// </summary>
        private const string _configurationFrequentMenuEmptyValue = "configurationFrequentMenuEmptyValue";
        /// <summary>
        /// Returned by GetMaxNumberFrequentMenus. The number of default menus is limited by the
        /// GeneralConfiguration method instead.
        /// </summary>
        public const int MaxNumberFrequentMenus = 5;

        public IMenuOptionsProvider MenuOptionsProvider { get; }
        public IProfileParametersList ProfileParametersList { get; }

        public ConfigurationFrequentMenus(
            ConfigurationTypeEnum configType,
            IGeneralConfiguration generalConfiguration,
            IMenuOptionsProvider menuOptionsProvider,
            IProfileParametersList profileParametersList,
            IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
            MenuOptionsProvider = menuOptionsProvider ?? throw new ArgumentNullException(nameof(menuOptionsProvider));
            ProfileParametersList = profileParametersList ?? throw new ArgumentNullException(nameof(profileParametersList));
        }

        /// <summary>
        /// Builds a new instance with the same dependencies, then passes this instance and the new
        /// one to LoadCloneValues.
        /// </summary>
        public override ConfigurationBase Clone()
        {
            ConfigurationFrequentMenus result = new ConfigurationFrequentMenus(ConfigurationType, GeneralConfiguration, MenuOptionsProvider, ProfileParametersList, ParametersManager);
            result.LoadCloneValues(this, result);
            return result;
        }

        /// <summary>
        /// Options and Value stay empty here until SetConfigOnUserLoginAsync fills them.
        /// </summary>
        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.ConfigurationFrequentMenus;
            Order = 6;
            Accessibility = ConfigurationAccessibilityEnum.Visible;
            ConfigurationKind = ConfigurationKindEnum.FrequentsMenusConfigurator;
            Description = ConfigurationTypeEnum.ConfigurationFrequentMenus.GetStringVal();
            Options = new Dictionary<string, string>();
            Value = string.Empty;
            ConfigurationGroup = ConfigurationGroupEnum
                    .ApplicationParameters;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Only a null or empty newValue is handled, by writing the sentinel to both the incoming
        /// configuration and this one. Any other value passes through untouched.
        /// </summary>
        public override Task OnBeforeSetConfigValueAsync(string newValue, ConfigurationBase configurationBase)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                configurationBase.Value = _configurationFrequentMenuEmptyValue;
                Value = _configurationFrequentMenuEmptyValue;
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Value is reset to the profile defaults here, whatever was selected before.
        /// </summary>
        public override async Task SetConfigOnUserLoginAsync()
        {
            Options = await GetFrequentMenusOptionsAsync();
            Dictionary<string, string> defaultFrequentMenus = await GetDefaultFrequentMenusAsync();
            Value = GetValueFromMenusDictionary(defaultFrequentMenus);
        }

        private async Task<Dictionary<string, string>> GetFrequentMenusOptionsAsync()
        {
            var options = await MenuOptionsProvider.GetMenuOptionsAsync();
            // Both key and value are the option's Id, so duplicate Ids make ToDictionary throw. A
            // null result from the provider gives an empty dictionary.
            return options?.ToDictionary(k => k.Id, v => v.Id) ?? new Dictionary<string, string>();
        }
        private string GetValueFromMenusDictionary(Dictionary<string, string> frequentMenus)
        {
            // Only the keys are joined: keys A, B and C give "A,B,C", and a null or empty
            // dictionary gives "".
            return frequentMenus == null || frequentMenus.Count == 0 ? 
                    "" : string.Join(_frequentMenusConfigValueSeparator, frequentMenus.Select(o => o.Key));
        }

        private async Task<Dictionary<string, string>> GetDefaultFrequentMenusAsync()
        {
            // The number of defaults requested comes from GeneralConfiguration, not from this
            // class's constant.
            var defaultMenus = await ProfileParametersList.GetDefaultMenuOptionsAsync(GeneralConfiguration.GetMaxNumberFrequentMenus());
            // The ToString of each default item becomes the key, and so the id written into the
            // value. Duplicate strings make ToDictionary throw.
            return defaultMenus?.ToDictionary(k => k.ToString(), v => v.GetStringVal()) ?? new Dictionary<string, string>();
        }

        private async Task SetFrequentMenusConfigValuesAsync(ConfigurationList frequentMenusConfig, string storeValue)
        {
            frequentMenusConfig.Options = await GetFrequentMenusOptionsAsync();
            frequentMenusConfig.Value = await GetFrequentMenusValueAsync(storeValue);
        }

        /// <summary>
        /// For defaults A and B: a blank storeValue gives "A,B", the sentinel gives "", and "C,D"
        /// is returned unchanged.
        /// </summary>
        private async Task<string> GetFrequentMenusValueAsync(string storeValue)
        {
            var defaultMenus = await GetDefaultFrequentMenusAsync();

            if (string.IsNullOrWhiteSpace(storeValue))
            {
                return GetValueFromMenusDictionary(defaultMenus);
            }

            if (storeValue == _configurationFrequentMenuEmptyValue)
            {
                return "";
            }

            return storeValue;
        }

        public async Task<List<string>> GetCurrentFrequentMenusAsync()
        {
            // Spaces are removed before splitting on commas, so "A, B" gives ["A","B"]. An empty
            // value gives a list holding one empty string.
            return (await GetFrequentMenusValueAsync(Value)).Replace(" ", "").Split(_frequentMenusConfigValueSeparator.ToCharArray()).ToList();
        }

        /// <summary>
        /// Mutates the passed configuration's Options and Value first. It returns a clone only when
        /// at least one option exists, otherwise null.
        /// </summary>
        public async Task<ConfigurationBase> GetConfigCloneForValue(ConfigurationBase config, string currentConfigValue, IGeneralConfiguration generalConfiguration)
        {
            ConfigurationList frequentMenusConfig = config as ConfigurationList;
            await SetFrequentMenusConfigValuesAsync(config as ConfigurationList, currentConfigValue);

            if (frequentMenusConfig.Options != null && frequentMenusConfig.Options.Count() > 0)
                return config.Clone();

            return null;
        }

        public int GetMaxNumberFrequentMenus()
        {
            return MaxNumberFrequentMenus;
        }
    }
}
