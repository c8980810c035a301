/*
 * Payload for a task message, with its task and record ids, integer source and state codes,
 * subject, message text, notes, recipient, and operation, message and due dates, all dates carried
 * as strings.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationTaskMessageAddedModel : MobileOperationBaseModel
    {
        public string TaskId { get; set; }

        public string OperDate { get; set; }

        public string RecordUID { get; set; }

        public int Source { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        public string Notes { get; set; }

        public int State { get; set; }

        public string Recipient { get; set; }

        public string Date { get; set; }

        public string DueDate { get; set; }
    }
}
