namespace PelviDor.Mobile.Business.Logic.Sync
{
	using System;

	using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
	using PelviDor.Mobile.Business.Entities.Sync;
	using PelviDor.Mobile.Libraries.Utilities.Sync;

	/// <summary>
	/// ServiceListConfigType converter for type converter
	/// </summary>
	public class ServiceListConfigTypeConverter : ISyncTypeConverter<ReferenceRecord, ServiceListConfig>
	{
		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>
		/// A ServiceListConfig instance
		/// </returns>
		public ServiceListConfig Parse(ReferenceRecord value)
		{
			var definition = new ServiceListConfig()
			{
				Id = value.ID,
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray()
			};

			// Only the first two pipe-separated parts are read, so Parameters must not itself
			// contain a pipe.
			var data = value.Text.Split('|');

			definition.Command = data[0];
			definition.Parameters = data[1];

			return definition;
		}

		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>A service list config</returns>
		public object Parse(object value)
		{
			// The "as" cast sends null for any other type, which fails when the typed overload is
			// called.
			return this.Parse(value as ReferenceRecord);
		}
	}
}
