/*
 * Configuration-change record holding the setting name, its NewValue and free-text Details, all
 * strings on top of MobileOperationBaseModel.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationConfigurationChangedModel : MobileOperationBaseModel
    {
        public string Configuration { get; set; }

        public string NewValue { get; set; }

        public string Details { get; set; }
    }
}
