/*
 * Defines the driver-only vibration setting as a choice list in the VibrateWaring group.
 * InitializeAsync first builds AvailableVibrationOptions and then turns it into the Options
 * dictionary, which maps each option's enum name to its display description. It selects
 * OnlyAlertsWithNotification as the default. The keys and the default Value both come from the
 * enum's ToString, so the default matches an option key.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    /// <summary>
    /// Vibration configuration type 
    /// </summary>
    public class ConfigurationVibration : ConfigurationList
    {
        /// <summary>
        /// Gets the available vibration options.
        /// </summary>
        /// <value>The available vibration options.</value>
        public ObservableCollection<VibrationOption> AvailableVibrationOptions { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes.ConfigurationVibration"/> class.
        /// </summary>
        /// <param name="configType">Configuration t.</param>
        /// <param name="generalConfiguration">General configuration.</param>
        /// <param name="parametersManager">Parameters manager.</param>
        public ConfigurationVibration(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override Task InitializeAsync()
        {
            // Must run before Options is built below, because ToDictionary reads
            // AvailableVibrationOptions and would throw on a null collection.
            LoadAvailableVibrationOptions();

            ConfigurationType = ConfigurationTypeEnum.Vibration;
            Order = 16;
            Accessibility = ConfigurationAccessibilityEnum.OnlyDriver;
            ConfigurationKind = ConfigurationKindEnum.ChoicesWithConstraint;
            Description = ConfigurationTypeEnum.Vibration.GetStringVal();
            // Keys use ToString (the enum name) while descriptions use GetStringVal. The two enum
            // values are distinct, so ToDictionary meets no duplicate key; adding an option with a
            // repeated VibrateType would throw.
            Options = AvailableVibrationOptions.ToDictionary(k => k.VibrateType.ToString(), v => v.Description);
            // The stored value is the enum name, for example "OnlyAlertsWithNotification", which
            // equals one of the Options keys.
            Value = VibrationTypeEnum.OnlyAlertsWithNotification.ToString();
            ConfigurationGroup = ConfigurationGroupEnum.VibrateWaring;

            return Task.FromResult(true);
        }

        /// <summary>
        /// Loads the available vibration options.
        /// </summary>
        private void LoadAvailableVibrationOptions()
        {
            // Each call replaces the collection instead of appending to it, so running
            // InitializeAsync again does not duplicate options.
            AvailableVibrationOptions = new ObservableCollection<VibrationOption>();

            AvailableVibrationOptions.Add(new VibrationOption()
            {
                VibrateType = VibrationTypeEnum.OnlyAlertsWithNotification,
                Description = VibrationTypeEnum.OnlyAlertsWithNotification.GetStringVal()
            });

            AvailableVibrationOptions.Add(new VibrationOption()
            {
                VibrateType = VibrationTypeEnum.DontVibrate,
                Description = VibrationTypeEnum.DontVibrate.GetStringVal()
            });
        }

    }
}
