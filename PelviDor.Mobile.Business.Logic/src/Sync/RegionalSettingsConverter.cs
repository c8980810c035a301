/*
 * Maps a synced ReferenceRecord to a RegionalSetting. ID is converted to an int, RecordUID and an
 * array copy of RowVersion come across, and RegionalSetting.Parse reads Text. The object overload
 * only casts and forwards.
 */
using System.Linq;
using System;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class RegionalSettingsConverter : ISyncTypeConverter<ReferenceRecord, RegionalSetting>
	{
		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}

		public RegionalSetting Parse(ReferenceRecord value)
		{
			var regionalSetting = new RegionalSetting
			{
				ID = Convert.ToInt32(value.ID),
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray(),
			};

			regionalSetting.Parse(value.Text);
			return regionalSetting;
		}
	}
}
