/*
 * Call record that adds a service number and a phone number to MobileOperationBaseModel.
 * CallDuration is a long rather than a string like the other two.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationCallMadeModel : MobileOperationBaseModel
    {
        public string ServiceNumber { get; set; }

        public long CallDuration { get; set; }

        public string PhoneNumber { get; set; }
    }
}
