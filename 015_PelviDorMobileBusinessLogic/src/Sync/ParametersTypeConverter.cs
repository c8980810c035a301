using System.Linq;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class ParametersTypeConverter : ISyncTypeConverter<ReferenceRecord, Parameter>
	{
		public Parameter Parse(ReferenceRecord value)
		{
			return new Parameter
			{
				Name = string.IsNullOrEmpty(value.ID) ? "" : value.ID.Trim(),
				Value = value.Text,
				RecordUID = value.RecordUID,
				RowVersion =value.RowVersion.ToArray()
			};
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
