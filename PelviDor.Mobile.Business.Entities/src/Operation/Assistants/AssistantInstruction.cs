/*
 * Mutable data for one assistant instruction, adding selection state, anomaly notes and screen,
 * step and action enums to the instruction fields.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
	public class AssistantInstruction
	{
		public Int32 Id { get; set; }
		public Int32 Order { get; set; }
		public String Description { get; set; }
		public Boolean IsSelected { get; set; }
		public String G3Code { get; set; }
		public String AnomalyObservations { get; set; }
		public String AnomalyObservationsStateParameterId { get; set; }
		public String AssistantId { get; set; }
		public ScreenEnum Screen { get; set; }
		public StepEnum Step { get; set; }
		public ActionEnum Action { get; set; }
		public String Conditions { get; set; }
		/// <summary>
		/// Holds the Instruction object itself rather than its Id, so edits made to that object
		/// show through here.
		/// </summary>
		public Instruction ParentInstruction { get; set; }
	}
}
