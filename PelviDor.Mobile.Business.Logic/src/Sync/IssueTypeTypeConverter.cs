/*
 * Maps a synced ReferenceRecord to an IssueType. It takes Id, RecordUID and an array copy of
 * RowVersion from the record, and leaves Text for IssueType.Parse to read.
 */
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class IssueTypeTypeConverter : ISyncTypeConverter<ReferenceRecord, IssueType>
	{
		public IssueType Parse(ReferenceRecord value)
		{
			var issueType = new IssueType
			{
				Id = value.ID,
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray()
			};

			issueType.Parse(value.Text);
			return issueType;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
