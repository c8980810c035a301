/*
 * Pairs a StartAddress with an EarliestStart value kept as a string.
 */
namespace PelviDor.Mobile.Business.Logic.Operation.Routing.AuxiliaryClasses
{
	using Newtonsoft.Json;
	
	public class Vehicles
	{
		public StartAddress StartAddress { get; set; }
		public string EarliestStart { get; set; }
	}
}
