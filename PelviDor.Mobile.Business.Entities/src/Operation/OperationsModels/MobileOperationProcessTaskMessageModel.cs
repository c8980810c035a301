/*
 * Task-message record with a task id, an operation date string, a record UID, an int State, notes
 * and a recipient, on top of MobileOperationBaseModel.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationProcessTaskMessageModel : MobileOperationBaseModel
    {
        public string TaskId { get; set; }

        public string OperationDate { get; set; }

        public string RecordUID { get; set; }

        public int State { get; set; }

        public string Notes { get; set; }

        public string Recipient { get; set; }
    }
}
