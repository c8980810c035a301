/*
 * Holds a start position as longitude and latitude strings.
 */
namespace PelviDor.Mobile.Business.Logic.Operation.Routing.AuxiliaryClasses
{
	using Newtonsoft.Json;
	
	public class StartAddress
	{
		public string Longitude { get; set; }
		public string Latitude { get; set; }
	}
}
