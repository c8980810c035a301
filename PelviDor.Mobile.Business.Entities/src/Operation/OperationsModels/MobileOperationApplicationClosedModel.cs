/*
 * Record of an application-closed operation. It carries Version, Memory, Model, APi and
 * Architecture strings on top of MobileOperationBaseModel's fields.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationApplicationClosedModel : MobileOperationBaseModel
    {
        public string Version { get; set; }

        public string Memory { get; set; }

        public string Model { get; set; }

        public string APi { get; set; }

        public string Architecture { get; set; }
    }
}
