/*
 * Turns stored volume text into Volume lists. JSON text is deserialized directly, and other text
 * is read as records separated by '§' with fields separated by '|'. GetJsonRepresentation uses the
 * same parsing to turn either form into JSON.
 */
namespace PelviDor.Mobile.Business.Logic.Operation
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;

	using JalvaNex.Libraries.Utilities.Extensions;
	using PelviDor.Mobile.Business.Entities.Operation;
	using PelviDor.Mobile.Business.Entities.Sync;

	using MvvmCross;
	using MvvmCross.Base;

	internal static class VolumesParser
	{
		private static IMvxJsonConverter _jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();

		public static List<Volume> Parse(string volumesInfo)
		{
			// Null or empty input yields an empty list rather than null.
			if (volumesInfo.IsNullOrEmpty())
			{
				return new List<Volume>();
			}

			if (volumesInfo.SafeIsJson())
			{
				return _jsonConverter.DeserializeObject<List<Volume>>(volumesInfo);
			}

			return ParseSpecial(volumesInfo);
		}

		private static List<Volume> ParseSpecial(string volumesInfo)
		{
			var volumes = volumesInfo.Split('§').ToList();

			var response = new List<Volume>();
			foreach (var vol in volumes)
			{
				// Empty records, such as one left by a trailing separator, are skipped.
				if (vol.IsNullOrEmpty())
				{
					continue;
				}

				var volume = GetVolumeFromString(vol);

				response.Add(volume);
			}
			return response;
		}

		private static Volume GetVolumeFromString(string volumeInfo)
		{
			// The first seven fields are required, and a record with fewer makes the indexing
			// throw. Fields 7 to 11 are optional, and the four numeric ones are divided by 1000,
			// so a weight field of 2500 becomes 2.5. The date must match yyyyMMdd exactly.
			var parts = volumeInfo.Split('|').ToList();

			var volume = new Volume
				{
					Date = DateTime.ParseExact(parts[0], "yyyyMMdd", CultureInfo.CurrentCulture),    //Fecha expedición
					Number = Convert.ToInt32(parts[1]),                         //Numero de volum
					State = parts[2],                                            //Estado actual
					Franchise = parts[3],                                        //Delegación
					Messenger = parts[4],                                        //Mensajero
					Receptor = parts[5],                                         //Receptor
					ServiceNumber = parts[6],                                     //Numero de servicio
					Reference = parts.Count > 7 ? parts[7] : "",                // Referencia de cliente
					Weight = parts.Count > 8 ? (Convert.ToDouble(parts[8]) / 1000) : 0, // Peso  
					Depth = parts.Count > 9 ? (Convert.ToDouble(parts[9]) / 1000) : 0, // Profundidad 
					Width = parts.Count > 10 ? (Convert.ToDouble(parts[10]) / 1000) : 0, // Anchura  
					Height = parts.Count > 11 ? (Convert.ToDouble(parts[11]) / 1000) : 0, // Altura 
				};
			return volume;
		}

        public static string GetJsonRepresentation(string volumesInfo)
        {
            // JSON input is returned as it is, without being deserialized or checked against the
            // Volume shape.
            if (volumesInfo.SafeIsJson())
            {
                return volumesInfo;
            }

            var volumes = Parse(volumesInfo);
            return _jsonConverter.SerializeObject(volumes);
        }
    }
}
