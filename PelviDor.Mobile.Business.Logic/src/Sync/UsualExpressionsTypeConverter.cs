/*
 * Maps a synced ReferenceRecord to a UsualExpression, carrying only RecordUID and an array copy of
 * RowVersion from the record. UsualExpression.Parse reads Text for the other fields, and ID is not
 * used.
 */
using System.Linq;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class UsualExpressionsTypeConverter : ISyncTypeConverter<ReferenceRecord, UsualExpression>
	{
		public UsualExpression Parse(ReferenceRecord value)
		{
			var usualExpression = new UsualExpression
			{
				RecordUID = value.RecordUID, RowVersion = value.RowVersion.ToArray()
			};

			usualExpression.Parse(value.Text);
			return usualExpression;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
