/*
 * Internal-message status record with a message id, read and delete dates held as strings, and a
 * read type, on top of MobileOperationBaseModel.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationInternalMessageModel : MobileOperationBaseModel
    {
        public string MessageId { get; set; }

        public string ReadDate { get; set; }

        public string DeleteDate { get; set; }

        public string ReadType { get; set; }
    }
}
