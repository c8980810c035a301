/*
 * Maps a synced ReferenceRecord to a ServiceTypeCategory. ID and RecordUID are copied, the unsplit
 * Text becomes Name, and RowVersion is copied into a new array.
 */
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class ServiceTypeCategoryTypeConverter : ISyncTypeConverter<ReferenceRecord, ServiceTypeCategory>
	{
		public ServiceTypeCategory Parse(ReferenceRecord value)
		{
			return new ServiceTypeCategory
			{
				ID = value.ID,
				Name = value.Text,
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray()
			};
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
