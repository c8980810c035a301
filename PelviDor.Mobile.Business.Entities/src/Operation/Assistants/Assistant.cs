/*
 * Plain data holder for an assistant entry: text fields, three capture strings, an action value, a
 * record GUID and a row version byte array, with no behavior.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
	public class Assistant
	{
		public string Id {get; set;}

        public string Description { get; set; }

		public string Instructions { get; set; }

		public string DocumentName { get; set; }

		public string Capture1 { get; set; }

		public string Capture2 { get; set; }

		public string Capture3 { get; set; }

		public AssistantActionEnum Action { get; set; }

		public System.Guid RecordUID { get; set; }

		public byte[] RowVersion { get; set; }
	}
}
