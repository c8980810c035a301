/*
 * Builds a PreClassifyService from a synced ReferenceRecord's RecordUID, an array copy of its
 * RowVersion, and the first two '|' fields of Text, read as franchise and service IDs. The
 * record's ID is not used, and fewer than two fields throws.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;
using System.Linq;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class PreClassifyServicesTypeConverter : ISyncTypeConverter<ReferenceRecord, PreClassifyService>
	{
		public PreClassifyService Parse(ReferenceRecord value)
		{
			var preClassifyService = new PreClassifyService()
			{
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray()
			};

			var splitted = value.Text.Split('|');
			preClassifyService.FranchiseId = splitted[0];
			preClassifyService.ServiceId = splitted[1];

			return preClassifyService;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
