/*
 * Builds an Instruction from a synced ReferenceRecord. ID is converted to an int, and Text splits
 * on '|' into step type, order, description, G3Code, observation and two optional trailing fields.
 */
using System.Linq;
using System;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class InstructionConverter : ISyncTypeConverter<ReferenceRecord, Instruction>
	{
		public Instruction Parse(ReferenceRecord value)
		{
			var splitted = value.Text.Split('|');
			// The first five fields are required, and the first two must be integer text. For
			// example, "2|1|Scan|X|Obs" yields empty Conditions and ObservationStateParameterId.
			return new Instruction
			{
				Id = Convert.ToInt32(value.ID),
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray(),
				StepTypeId = Convert.ToInt32(splitted[0]),
				Order = Convert.ToInt32(splitted[1]),
				Description = splitted[2],
				G3Code = splitted[3],
				Observation = splitted[4],
				Conditions = splitted.Length > 5 ? splitted[5] : "",
				ObservationStateParameterId = splitted.Length > 6 ? splitted[6] : ""
			};
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
