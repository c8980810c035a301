/*
 * Sets up the SelfAssignBarcodeType entry as a read-only combo-list setting in the FastScan group.
 * InitializeAsync first builds AvailableBarcodeOptions with two localized entries, normal read and
 * continuous read. It then derives Options from them, keyed by each BarcodeTypeEnum string, and
 * preselects continuous read.
 */
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationSelfAssignBarcodeType : ConfigurationList
    {
        /// <summary>
        /// Resolved from the MvvmCross container on each access, so the binder has to be registered
        /// before InitializeAsync runs.
        /// </summary>
        protected ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();


        /// <summary>
        /// Stays null until InitializeAsync calls LoadAvailableVibrationOptions.
        /// </summary>
        public ObservableCollection<SelfAssignBarcodeType> AvailableBarcodeOptions { get; private set; }

        public ConfigurationSelfAssignBarcodeType(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
        {
        }

        public override Task InitializeAsync()
        {
            // This call has to come before the Options assignment, because ToDictionary throws
            // ArgumentNullException while AvailableBarcodeOptions is still null.
            LoadAvailableVibrationOptions();

            ConfigurationType = ConfigurationTypeEnum.SelfAssignBarcodeType;
            Order = 21;
            Accessibility = ConfigurationAccessibilityEnum.Read;
            ConfigurationKind = ConfigurationKindEnum.ComboList;
            Description = ConfigurationTypeEnum.SelfAssignBarcodeType.GetStringVal();
            Options = AvailableBarcodeOptions.ToDictionary(k => k.BarcodeType.GetStringVal(), v => v.Description);
            // Continuous read is the default and is one of the two Options keys.
            Value = BarcodeTypeEnum.ContinuousRead.GetStringVal();
            ConfigurationGroup = ConfigurationGroupEnum.FastScan;

            return Task.FromResult(true);
        }


        /// <summary>
        /// Each call assigns a fresh collection instead of adding to the old one, so running
        /// InitializeAsync again does not duplicate the two entries.
        /// </summary>
        private void LoadAvailableVibrationOptions()
        {
            AvailableBarcodeOptions = new ObservableCollection<SelfAssignBarcodeType>()
            {
                new SelfAssignBarcodeType
                {
                    BarcodeType = BarcodeTypeEnum.NormalRead,
                    Description = TextSource.GetText("Common_NormalRead")
                },
                new SelfAssignBarcodeType
                {
                    BarcodeType = BarcodeTypeEnum.ContinuousRead,
                    Description = TextSource.GetText("Common_ContinuousRead")
                }
            };
        }
    }
}
