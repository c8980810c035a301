/*
 * Error record that adds Services, Message and StackTrace strings to MobileOperationBaseModel's
 * user, franchise and time fields.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationApplicationErrorModel : MobileOperationBaseModel
    {
        public string Services { get; set; }

        public string Message { get; set; }

        public string StackTrace { get; set; }
    }
}
