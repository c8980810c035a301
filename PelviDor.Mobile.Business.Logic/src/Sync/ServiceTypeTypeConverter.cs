/*
 * Builds a ServiceType from a synced ReferenceRecord. ID must be numeric text, and Text holds a
 * description and an extra flag separated by '|'.
 */
using System;
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class ServiceTypeTypeConverter : ISyncTypeConverter<ReferenceRecord, ServiceType>
	{
		public ServiceType Parse(ReferenceRecord value)
		{
			var serviceType = new ServiceType
			{
				Id = Convert.ToInt32(value.ID), RecordUID = value.RecordUID, RowVersion = value.RowVersion.ToArray()
			};
			var splitted = value.Text.Split('|');
			serviceType.Description = splitted[0];
			// The flag is read as an integer: "1" or any non-zero value gives true and "0" gives
			// false, while text such as "true" throws FormatException.
			serviceType.IsExtra = Convert.ToBoolean(Convert.ToInt32(splitted[1]));
			return serviceType;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
