/*
 * Maps a synced ReferenceRecord straight to a ServiceCategory. ID and RecordUID copy across, the
 * whole unsplit Text becomes Name, and RowVersion is copied into a new array.
 */
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class ServiceCategoryTypeConverter : ISyncTypeConverter<ReferenceRecord, ServiceCategory>
	{
		public ServiceCategory Parse(ReferenceRecord value)
		{
			return new ServiceCategory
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
