/*
 * Maps a synced ReferenceRecord to a ServiceReturnType. It sets ID, RecordUID and an array copy of
 * RowVersion, then ServiceReturnType.Parse reads its remaining fields from Text.
 */
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class ServiceReturnTypeConverter : ISyncTypeConverter<ReferenceRecord, ServiceReturnType>
	{
		public ServiceReturnType Parse(ReferenceRecord value)
		{
			var serviceReturnType = new ServiceReturnType
			{
				ID = value.ID,
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray()
			};
			serviceReturnType.Parse(value.Text);
			return serviceReturnType;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
