/*
 * Maps a synced ReferenceRecord to a ProfileParameter. ID is converted to an int (Convert.ToInt32
 * throws on non-numeric text and gives 0 for null), RecordUID and RowVersion are copied, and
 * ProfileParameter.Parse reads Text.
 */
using System.Linq;
using System;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class ProfileParameterConverter : ISyncTypeConverter<ReferenceRecord, ProfileParameter>
	{
		public ProfileParameter Parse(ReferenceRecord value)
		{
			var profileParameter = new ProfileParameter
			{
				ID = Convert.ToInt32(value.ID),
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray(),
			};

			profileParameter.Parse(value.Text);
			return profileParameter;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
