/*
 * Declares an internal place source with nearby-place queries, a place lookup for a location, and
 * loading a Google Places photo from its metadata as a Bitmap.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Gms.Maps.Model;
using Android.Widget;
using Google.Places;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
	interface IPlaceRepositoryInterface
	{
		List<Place> GetNearbyPlaces();
		Task<PlacePickerResult> GetNearbyPlacesAsync(LatLng location);
		Bitmap GetPlacePhoto(PhotoMetadata photoMetadata, ImageView photoImageView);
		Task<Place> GetPlaceByLocationAsync(LatLng location);
	}
}
