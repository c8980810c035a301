/*
 * Manages the language setting, a choice among the codes ES, PT and EN, each mapped to a culture
 * name. InitializeAsync must run first: it builds the code-to-culture map, resolves the current
 * code and persists it under CurrentCulture, then fills the options with each culture's native
 * name. Loading the value from file or changing it reloads text resources and asks the general
 * configuration to refresh descriptions. A change also awaits a sync reset. The persisted code is
 * read through the configuration service on each lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationLanguage : ConfigurationList
    {
        private readonly string _spanishLanguageName = "es-ES";
        private readonly string _portugueseLanguageName = "pt-PT";
        private readonly string _catalanLanguageName = "ca-ES";

        /// <summary>
        /// Filled by LoadCurrentCultureInfoAsync, so it stays null until InitializeAsync has run.
        /// </summary>
        private Dictionary<string, string> _cultures;
        private readonly string _currentCultureConfigName = "CurrentCulture";

        public List<LanguageInfo> AvailableLanguages { get; private set; }

        protected IConfigurationServiceLoader ConfigurationServiceLoader { get; }

        public ITextSource BusinessLogicTextSource { get; }

        public ConfigurationLanguage(ConfigurationTypeEnum configType, 
            IGeneralConfiguration generalConfiguration,
            IConfigurationServiceLoader configurationServiceLoader,
            ITextSource textSource,
            IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
            ConfigurationServiceLoader = configurationServiceLoader ?? throw new System.ArgumentNullException(nameof(configurationServiceLoader));
            BusinessLogicTextSource = textSource ?? throw new System.ArgumentNullException(nameof(textSource));
        }

        public override ConfigurationBase Clone()
        {
            ConfigurationLanguage result = new ConfigurationLanguage(ConfigurationType, GeneralConfiguration, ConfigurationServiceLoader, BusinessLogicTextSource, ParametersManager);
            result.LoadCloneValues(this, result);
            return result;
        }

        /// <summary>
        /// The culture map and persisted code must be set up before the options are built and
        /// before GetCurrentSyncCultureAsync can be used.
        /// </summary>
        public override async Task InitializeAsync()
        {
            await LoadCurrentCultureInfoAsync();
            AvailableLanguages = LoadAvailableLanguages();
            ConfigurationType = ConfigurationTypeEnum.ConfigurationLanguage;
            Order = 1;
            Accessibility = ConfigurationAccessibilityEnum.Editable;
            ConfigurationKind = ConfigurationKindEnum.LocalAndStorage;
            ConfigurationPersistenceKey = this._currentCultureConfigName;
            Description = ConfigurationTypeEnum.ConfigurationLanguage.GetStringVal();
            Options = AvailableLanguages.ToDictionary(k => k.ID, v => v.Name);
            // Starts as "ES" regardless of the code persisted above.
            Value = "ES";
            ConfigurationGroup = ConfigurationGroupEnum.Configuration;
        }

        private async Task LoadCurrentCultureInfoAsync()
        {
            _cultures = new Dictionary<string, string>();
            _cultures.Add("ES", _spanishLanguageName);
            _cultures.Add("PT", _portugueseLanguageName);
            _cultures.Add("EN", _catalanLanguageName);

            // An empty default means "nothing stored yet", which triggers detection from the
            // device culture.
            String currentCulture = await (await this.GetConfigServiceAsync()).GetConfigValueAsync(this._currentCultureConfigName, "");

            if (String.IsNullOrEmpty(currentCulture))
            {
                // Needs an exact culture name match: a device culture "pt-PT" gives "PT", while
                // "pt-BR" matches nothing and gives "ES".
                currentCulture = _cultures.Any(l => l.Value == CultureInfo.CurrentCulture.Name) ? _cultures.First(l => l.Value == CultureInfo.CurrentCulture.Name).Key : "ES";
            }
            // The code is written back even when it was read from storage, so storage always holds
            // a resolved code after this runs.
            await (await GetConfigServiceAsync()).SetConfigValueAsync(_currentCultureConfigName, currentCulture, false);
        }



        public async Task<string> GetCurrentSyncCultureAsync()
        {
            // Falls back to "ES" when nothing is stored. A stored code outside the three keys
            // makes the indexer below throw KeyNotFoundException.
            String currentCulture = await (await this.GetConfigServiceAsync()).GetConfigValueAsync(this._currentCultureConfigName, "ES");
            return _cultures[currentCulture];
        }


        /// <summary>
        /// Each entry pairs a code with the native name of its mapped culture, in the order ES, EN,
        /// PT. The options dictionary is keyed by these codes.
        /// </summary>
        private List<LanguageInfo> LoadAvailableLanguages()
        {
            List <LanguageInfo> availableLanguages = new List<LanguageInfo>();

            lock (availableLanguages)
            {
                availableLanguages.Add(new LanguageInfo() { ID = "ES", Name = new CultureInfo(_spanishLanguageName).NativeName });
                availableLanguages.Add(new LanguageInfo() { ID = "EN", Name = new CultureInfo(_catalanLanguageName).NativeName });
                availableLanguages.Add(new LanguageInfo() { ID = "PT", Name = new CultureInfo(_portugueseLanguageName).NativeName });
            }
            return availableLanguages;
        }

        /// <summary>
        /// The file value is passed as-is to LoadResources. Descriptions are refreshed afterwards
        /// so they come from the newly loaded resources.
        /// </summary>
        public override Task OnLoadConfigFromFile(string value)
        {
            BusinessLogicTextSource.LoadResources(value);
            GeneralConfiguration.RefreshConfigurationsDescriptions();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Runs before the new value is applied. Resources load first so the refreshed descriptions
        /// use the new language. The sync reset is awaited last, and any exception from it
        /// propagates to the caller.
        /// </summary>
        public override async Task OnBeforeSetConfigValueAsync(string newValue, ConfigurationBase configurationBase)
        {
            BusinessLogicTextSource.LoadResources(newValue);

            GeneralConfiguration.RefreshConfigurationsDescriptions();

            await SyncReset.ResetAsync(SyncTypeEnum.ActionsReset);
        }

        /// <summary>
        /// Fetches the service on every call, so LoadCurrentCultureInfoAsync requests it twice.
        /// </summary>
        private Task<IConfigurationService> GetConfigServiceAsync()
        {
            return ConfigurationServiceLoader.GetConfigurationServiceAsync();
        }

    }
}
