/*
 * Holds Profile and SpeedFactor values, both kept as strings.
 */
namespace PelviDor.Mobile.Business.Logic.Operation.Routing.AuxiliaryClasses
{
	using Newtonsoft.Json;
	
	public class VehicleTypes
	{
		public string Profile { get; set; }
		public string SpeedFactor { get; set; }
	}
}
