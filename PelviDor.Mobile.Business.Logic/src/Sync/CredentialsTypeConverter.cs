/*
 * Maps a synced ReferenceRecord to Credentials. ID becomes Username, RecordUID and an array copy
 * of RowVersion come across, and Credentials.Parse reads the remaining fields from Text.
 */
using System.Linq;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class CredentialsTypeConverter : ISyncTypeConverter<ReferenceRecord, Credentials>
	{
		public Credentials Parse(ReferenceRecord value)
		{
			var credentials = new Credentials
			{
				Username = value.ID,
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray()
			};

			credentials.Parse(value.Text);
			return credentials;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
