/*
 * Maps a synced ReferenceRecord to an OperationType. The Parse2Enum extension turns the ID string
 * into an OperationTypeEnum, RecordUID and an array copy of RowVersion come across, and
 * OperationType.Parse reads Text.
 */
using System.Linq;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class OperationTypeConverter : ISyncTypeConverter<ReferenceRecord, OperationType>
	{
		public OperationType Parse(ReferenceRecord value)
		{
			var operation = new OperationType
			{
				Type = value.ID.Parse2Enum<OperationTypeEnum>(),
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray()
			};

			operation.Parse(value.Text);
			return operation;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
