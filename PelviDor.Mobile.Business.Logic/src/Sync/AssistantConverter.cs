/*
 * Turns a synced ReferenceRecord into an Assistant by splitting Text on '|' into positional
 * fields. The first three fields are required, and the rest are optional.
 */
using System;
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class AssistantConverter : ISyncTypeConverter<ReferenceRecord, Assistant>
	{
		public Assistant Parse(ReferenceRecord value)
		{
			var splitted = value.Text.Split('|');
			var newAssistant = new Assistant
			{
				Id = value.ID,
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray()
			};

			newAssistant.Description = splitted[0];
			newAssistant.Instructions = splitted[1];
			newAssistant.DocumentName = splitted[2];
			// Fields past the third fall back to empty strings. For example, "Desc|Inst|Doc|A"
			// gives Capture1 "A", empty Capture2 and Capture3, and leaves Action at its default.
			newAssistant.Capture1 = splitted.Length > 3 ? splitted[3] : "";
			newAssistant.Capture2 = splitted.Length > 4 ? splitted[4] : "";
			newAssistant.Capture3 = splitted.Length > 5 ? splitted[5] : "";
			// The seventh field must be integer text, which is cast to the action enum.
			if (splitted.Length > 6)
				newAssistant.Action = (AssistantActionEnum)Convert.ToInt32(splitted[6]);
			return newAssistant;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
