/*
 * Defines the barcode-reading setting as a non-range list configuration offering normal and
 * continuous read. InitializeAsync first fills AvailableBarcodeOptions, then turns it into the
 * Options map, keyed by each enum's string value with the localized description as the shown text.
 * It also picks normal read as the default Value, so that default is one of the Options keys.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationListBarcodeType : ConfigurationList
    {
        public ConfigurationListBarcodeType(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        /// Resolved from the MvvmCross IoC container on every access, so each option added in
        /// LoadAvailableVibrationOptions does its own lookup.
        /// </summary>
        protected ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        public ObservableCollection<ListBarcodeType> AvailableBarcodeOptions { get; private set; }

        /// <summary>
        ///     Loads all the list configuration params.
        /// </summary>
        public override Task InitializeAsync()
        {
            // Has to run first: AvailableBarcodeOptions stays null until this call, and Options is
            // built from it further down, where ToDictionary throws if two options share a key.
            LoadAvailableVibrationOptions();

            //Configuration type
            ConfigurationType = ConfigurationTypeEnum.EditBarcodeType;

            //Order
            Order = 20;

            //Accessibility
            Accessibility = ConfigurationAccessibilityEnum.AllWorkers;

            //ConfigurationKind
            ConfigurationKind = ConfigurationKindEnum.NonRangeList;

            //Description
            Description = ConfigurationTypeEnum.EditBarcodeType.GetStringVal();

            //Options
            Options = new Dictionary<string, string>(AvailableBarcodeOptions.ToDictionary(k => k.BarcodeType.GetStringVal(), v => v.Description));

            //Value
            Value = BarcodeTypeEnum.NormalRead.GetStringVal();

            //ConfigurationGroup
            ConfigurationGroup = ConfigurationGroupEnum.Barcode;

            return Task.FromResult(true);
        }

        private void LoadAvailableVibrationOptions()
        {
            // A new collection is created on each call, so running InitializeAsync again rebuilds
            // the two options rather than appending duplicate keys.
            AvailableBarcodeOptions = new ObservableCollection<ListBarcodeType>();
            AvailableBarcodeOptions.Add(new ListBarcodeType() { BarcodeType = BarcodeTypeEnum.NormalRead, Description= TextSource.GetText("Common_NormalRead") });
            AvailableBarcodeOptions.Add(new ListBarcodeType() { BarcodeType = BarcodeTypeEnum.ContinuousRead, Description= TextSource.GetText("Common_ContinuousRead") });
        }
    }
}
