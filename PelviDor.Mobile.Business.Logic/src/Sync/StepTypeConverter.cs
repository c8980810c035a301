/*
 * Builds a StepType from a synced ReferenceRecord whose numeric ID becomes Id and whose Text holds
 * three '|'-separated integers. For example, "4|2|1" gives Screen 4, Step 2 and Action 1, and any
 * extra fields are ignored.
 */
using System;
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class StepTypeConverter : ISyncTypeConverter<ReferenceRecord, StepType>
	{
		public StepType Parse(ReferenceRecord value)
		{
			var splitted = value.Text.Split('|');
			return new StepType
			{
				Id = Convert.ToInt32(value.ID),
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray(),

				Screen = Convert.ToInt32(splitted[0]),
				Step = Convert.ToInt32(splitted[1]),
				Action = Convert.ToInt32(splitted[2])
			};
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
