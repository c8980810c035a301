/*
 * Builds a DeviceModelConfiguration from a synced ReferenceRecord. ID is used as the manufacturer,
 * and Text is split on '|' into model, barcode engine, engine parameters and an optional custom
 * field.
 */
using System.Linq;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class DeviceModelConfigurationTypeConverter : ISyncTypeConverter<ReferenceRecord, DeviceModelConfiguration>
	{
		public DeviceModelConfiguration Parse(ReferenceRecord value)
		{
			var deviceConfigurationType = new DeviceModelConfiguration
			{
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray()
			};

			deviceConfigurationType.Manufacturer = value.ID;
			var splitted = value.Text.Split('|');
			// Text needs at least three fields. With exactly three, CustomKeys is never assigned
			// here.
			deviceConfigurationType.Model = splitted[0];
			deviceConfigurationType.BarcodeReaderEngine = splitted[1];
			deviceConfigurationType.BarcodeReaderEngineParameters = splitted[2];
			//Para versiones anteriores (con parámetro de personalización no enviado) no hace falta leer la cadena
			if (splitted.Length > 3)
			{
				var customData = splitted[3];
				// Restores the four escaped characters <, >, " and ' in the custom field. For
				// example, "&lt;k&gt;" becomes "<k>".
				customData = customData.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'");
				deviceConfigurationType.CustomKeys = customData ?? "";
			}
			return deviceConfigurationType;
		}

		public object Parse(object value)
		{
			return Parse(value as ReferenceRecord);
		}
	}
}
