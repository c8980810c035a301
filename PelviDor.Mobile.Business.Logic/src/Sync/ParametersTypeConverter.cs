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
				Name = GetName(value.ID),
				Value = value.Text,
				RecordUID = value.RecordUID,
				RowVersion =value.RowVersion.ToArray()
			};
		}

		/// <summary>
		/// A parameter sent under another name of its ParametersEnum member (an alias) is kept
		/// under the name the parameters manager reads it by.
		/// </summary>
		private static string GetName(string id)
		{
			var name = string.IsNullOrEmpty(id) ? "" : id.Trim();
			return System.Enum.IsDefined(typeof(ParametersEnum), name) ? ((ParametersEnum)System.Enum.Parse(typeof(ParametersEnum), name)).ToString("G") : name;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
