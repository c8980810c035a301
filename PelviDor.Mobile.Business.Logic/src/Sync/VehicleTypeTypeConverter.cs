/*
 * Builds a VehicleType from a synced ReferenceRecord. ID must be numeric text, and Text splits on
 * '|' into a description, an extra flag and an optional franchise-routes flag.
 */
using System;
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;
using MvvmCross.Binding.Extensions;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class VehicleTypeTypeConverter : ISyncTypeConverter<ReferenceRecord, VehicleType>
	{
		public VehicleType Parse(ReferenceRecord value)
		{
			var vehicleType = new VehicleType
			{
				Id = Convert.ToInt32(value.ID), RecordUID = value.RecordUID, RowVersion = value.RowVersion.ToArray()
			};
			var splitted = value.Text.Split('|');
			vehicleType.Description = splitted[0];
			vehicleType.IsExtra = Convert.ToBoolean(Convert.ToInt32(splitted[1]));
			// The franchise flag is read only when there are exactly three fields. "Van|0|1" sets
			// it to true, while a fourth field leaves it unassigned.
			if (splitted.Count() == 3)
			{
				//hay franquices
				vehicleType.AllowFranchiseRoutes = Convert.ToBoolean(Convert.ToInt32(splitted[2]));
			}

			return vehicleType;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
