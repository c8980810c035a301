/*
 * Builds an AssistantCaptureType from a synced ReferenceRecord. ID, RecordUID and an array copy of
 * RowVersion go straight across, and Text is split on '|' into a description, an app, input
 * parameters and output parameters.
 */
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class AssistantCaptureTypeConverter : ISyncTypeConverter<ReferenceRecord, AssistantCaptureType>
	{
		public AssistantCaptureType Parse(ReferenceRecord value)
		{
			var assistantCaptureType = new AssistantCaptureType
			{
				Capture = value.ID, RecordUID = value.RecordUID, RowVersion = value.RowVersion.ToArray()
			};

			var splitted = value.Text.Split('|');
			assistantCaptureType.Description = splitted[0];
			// The app name is matched ignoring case, and text that doesn't parse leaves Operation.
			// Text needs at least four fields, or the indexing here and below throws.
			if (!System.Enum.TryParse(splitted[1], true, out AssistantCaptureAppEnum app))
				app = AssistantCaptureAppEnum.Operation;
			assistantCaptureType.App = app;
			assistantCaptureType.InputParams = splitted[2];
			assistantCaptureType.OutputParams = splitted[3];

			return assistantCaptureType;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
