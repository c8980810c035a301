/*
 * Builds a ReceiverType from a synced ReferenceRecord by splitting Text on '|' into a description
 * and two optional fields. When those fields are missing, the defaults are All and true.
 */
using System;
using System.Linq;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation.ReceiverTypes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class ReceiverTypeConverter : ISyncTypeConverter<ReferenceRecord, ReceiverType>
	{
		public ReceiverType Parse(ReferenceRecord value)
		{
			var splitted = value.Text.Split('|');
			var description = splitted[0];
			var executionMode = ReceiverTypeExecutionModeEnum.All;

			if (splitted.Length > 1)
				executionMode = ((ReceiverTypeExecutionModeEnum)ReceiverTypeExecutionModeEnum.All.GetAttributeCodeKeyDictionary()[splitted[1]]);

			var allowReceiverSelectionFromCombo = true;
			if (splitted.Length > 2)
				allowReceiverSelectionFromCombo = Convert.ToBoolean(Convert.ToInt32(splitted[2]));

			return new ReceiverType
			{
				Id = value.ID,
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray(),
				Description = description,
				ExecutionMode = executionMode,
				AllowReceiverSelectionFromCombo = allowReceiverSelectionFromCombo
			};
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
