namespace PelviDor.Mobile.Business.Logic.Sync
{
	using System;

	using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
	using PelviDor.Mobile.Business.Entities.Sync;
	using PelviDor.Mobile.Libraries.Utilities.Sync;

	/// <summary>
	/// ServiceListDefinitionType converter for type converter
	/// </summary>
	public class ServiceListDefinitionTypeConverter : ISyncTypeConverter<ReferenceRecord, ServiceListDefinition>
	{
		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>
		/// A ServiceListDefinition instance
		/// </returns>
		public ServiceListDefinition Parse(ReferenceRecord value)
		{
			var serviceDefinition = new ServiceListDefinition()
			{
				Id = value.ID,
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray()
			};

			// The layout has eleven pipe-separated fields, so a pipe inside a title or in Configs
			// shifts every later field.
			var data = value.Text.Split('|');

			serviceDefinition.AllowListProfileParameter = data[0];
			serviceDefinition.DrawerTitle = data[1];
			serviceDefinition.DrawerIcon = data[2];
			serviceDefinition.DrawerGroup = data[3];
			// Fields 4 and 7 are orders and must be integers; an empty string makes
			// Convert.ToInt32 throw FormatException.
			serviceDefinition.DrawerGroupOrder = Convert.ToInt32(data[4]);
			serviceDefinition.DrawerCounterColor = data[5];
			serviceDefinition.ListTitle = data[6];
			serviceDefinition.ListOrder = Convert.ToInt32(data[7]);
			serviceDefinition.ListFilter = data[8];
			serviceDefinition.AnalyticsId = data[9];
			// Configs takes only the single part at index 10; anything after another pipe is
			// dropped.
			serviceDefinition.Configs = data[10];

			return serviceDefinition;
		}

		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>A service list definition</returns>
		public object Parse(object value)
		{
			// A non-ReferenceRecord argument reaches the typed overload as null and fails there.
			return this.Parse(value as ReferenceRecord);
		}
	}
}
