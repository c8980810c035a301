/*
 * Record for an application-initialized operation. It has the same five string fields as
 * MobileOperationApplicationClosedModel, on top of MobileOperationBaseModel.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationApplicationInitializedModel : MobileOperationBaseModel
    {
        public string Version { get; set; }

        public string Memory { get; set; }

        public string Model { get; set; }

        public string APi { get; set; }

        public string Architecture { get; set; }
    }
}
