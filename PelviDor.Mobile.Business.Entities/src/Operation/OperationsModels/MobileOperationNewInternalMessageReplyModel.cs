/*
 * Reply to an internal message, with the message id and text, a SendToEveryone flag held as an
 * int, a record UID and a creation date string.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationNewInternalMessageReplyModel : MobileOperationBaseModel
    {
        public string MessageId { get; set; }

        public string MessageText { get; set; }

        public int SendToEveryone { get; set; }

        public string RecordUID { get; set; }

        public string CreationDate { get; set; }
    }
}
