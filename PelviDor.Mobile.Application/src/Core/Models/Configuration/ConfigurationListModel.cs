/*
 * Turns a list-type configuration entry into a bindable choice. LoadProperties first lets the base
 * copy the shared fields, then takes the entry's option dictionary and picks the pair whose key
 * equals the stored value, or the first pair when there is no such key. For the server channel and
 * assigned services order types it then replaces that pick with the value read from the general
 * configuration service. That service is resolved from the MvvmCross container on first use and
 * kept in a field.
 */
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationListModel : ConfigurationModel
    {
        #region Private Members

        private System.Collections.Generic.Dictionary<string, string> _options;
        /// <summary>
        /// Holds the chosen key and display text; when the loaded options are empty it keeps its
        /// previous pair, at first the default one with null key and value.
        /// </summary>
        private System.Collections.Generic.KeyValuePair<string, string> _selectedOption;
        private IGeneralConfiguration _generalConfiguration;

        #endregion Private Members

        #region Properties

        /// <summary>
        /// Gets or sets the Options
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> Options
        {
            get => _options;
            set
            {
                // Compared by reference, so assigning the same dictionary after changing its
                // contents raises no notification.
                if (!ReferenceEquals(_options, value))
                {
                    _options = value;
                    RaisePropertyChanged(() => Options);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Selected Option
        /// </summary>
        public System.Collections.Generic.KeyValuePair<string, string> SelectedOption
        {
            get => _selectedOption;
            set
            {
                // No equality check: every assignment notifies, even when the same pair is set
                // again.
                _selectedOption = value;
                RaisePropertyChanged(() => SelectedOption);
            }
        }

        /// <summary>
        /// Gets the General Configuration
        /// </summary>
        private IGeneralConfiguration GeneralConfiguration => _generalConfiguration ?? (_generalConfiguration = Mvx.IoCProvider.Resolve<IGeneralConfiguration>());

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Load Properties
        /// </summary>
        public override async Task LoadProperties(ConfigurationBase configurationBase)
        {
            await base.LoadProperties(configurationBase);
            // The as cast gives null for any other entry type, and the next line then throws
            // NullReferenceException, so only ConfigurationList entries can be loaded here.
            ConfigurationList configList = configurationBase as ConfigurationList;

            Options = configList.Options;
            // Set before the type-specific loaders so the server channel path can turn it off
            // again.
            Active = true;
            // Count() needs Options to be non-null; with an empty dictionary nothing is selected.
            if (Options.Count() > 0)
            {
                // An empty stored value, or one that is not a key (e.g. "X" with keys "A" and
                // "B"), selects the first pair the dictionary enumerates.
                if (string.IsNullOrEmpty(configList.Value) ||
                    !configList.Options.ContainsKey(configList.Value))
                {
                    SelectedOption = configList.Options.FirstOrDefault();
                }
                else
                {
                    // ContainsKey above ensures First finds a match here.
                    SelectedOption = configList.Options.First(a => a.Key == configList.Value);
                }
            }

            // These two types discard the pick above and take their value from the general
            // configuration service instead.
            if (configurationBase.ConfigurationType == ConfigurationTypeEnum.ServerChannel)
            {
                await LoadServerChannelConfiguration();
            }
            else if (configurationBase.ConfigurationType == ConfigurationTypeEnum.AssignedServicesOrder)
            {
                await LoadAssignedServicesOrderConfiguration();
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Load Server Channel Configuration
        /// </summary>
        /// <returns></returns>
        private async Task LoadServerChannelConfiguration()
        {
            string selectedChannelKeyString = await GeneralConfiguration.GetConfigurationValueAsync(ConfigurationTypeEnum.ServerChannel);
            // Active becomes false only when the stored key equals the name of
            // UseApplicationDefined.
            Active = selectedChannelKeyString != ServerChannelTypeEnum.UseApplicationDefined.ToString();
            // First throws InvalidOperationException if the stored key is not among the options.
            SelectedOption = Options.First(a => a.Key == selectedChannelKeyString);
        }

        /// <summary>
        /// Load Assigned Services Order Configuration
        /// </summary>
        /// <returns></returns>
        private async Task LoadAssignedServicesOrderConfiguration()
        {
            string selectedServicesOrder = await GeneralConfiguration.GetConfigurationValueAsync(ConfigurationTypeEnum.AssignedServicesOrder);
            AssignedServicesOrderEnum selectedOrder = selectedServicesOrder.Parse2Enum<AssignedServicesOrderEnum>(false);
            // The parsed value is turned back into its enum name, so the option keys must be the
            // enum member names or First throws.
            SelectedOption = Options.First(a => a.Key == selectedOrder.ToString());
        }

        #endregion Private Methods
    }
}
