/*
 * Declares async place lookups around a LatLng with an API key: a nearby search and a lookup by
 * location.
 */
using System.Threading.Tasks;
using Android.Gms.Maps.Model;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
	public interface IGoogleMapsAPI
	{
		Task<SearchResult> SearchNearbyAsync(LatLng location, string apiKey);
		Task<SearchResult> FindByLocationAsync(LatLng location, string apiKey);
	}
}
