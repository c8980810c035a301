/*
 * Mutable record whose Screen, Step and Action are plain integers, unlike the enums
 * AssistantInstruction uses.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
	public class StepType
	{
		public Int32 Id { get; set; }
		public Int32 Screen { get; set; }
		public Int32 Step { get; set; }
		public Int32 Action { get; set; }
		public Guid RecordUID { get; set; }
		public Byte[] RowVersion { get; set; }
	}
}
