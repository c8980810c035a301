/*
 * Adapts plain settable values to the Google Places Place type, so a place built in code can be
 * passed anywhere a Place is expected. Six overrides (Id, Name, Address, LatLng, PhotoMetadatas
 * and Types) read back the matching Place-prefixed properties. Every other overridden getter
 * returns null, so callers must handle null for those fields.
 */
using Android.Gms.Maps.Model;
using Android.Net;
using Android.OS;
using Google.Places;
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    /// <summary>
    /// There is no constructor logic, so the setters are the only way to give the overrides values;
    /// an unset property makes its override return null.
    /// </summary>
    public class CustomPlace : Place
    {
        public string PlaceId { get; set; }
        public string PlaceName { get; set; }
        public List<PhotoMetadata> PlacePhotos { get; set; }
        public string PlaceAddress { get; set; }
        public List<Place.Type> PlaceTypes { get; set; }
        public LatLng PlaceLatLng { get; set; }

        /// <summary>
        /// Both branches yield the value of PlaceAddress, so a missing address reaches callers as
        /// null. The list adapter treats that as empty and hides the address line.
        /// </summary>
        public override string Address
        {
            get
            {
                if (PlaceAddress != null)
                {
                    return PlaceAddress;
                }

                return null;
            }
        }

        public override AddressComponents AddressComponents
        {
            get
            {
                return null;
            }
        }

        public override IList<string> Attributions
        {
            get
            {
                return null;
            }
        }

        public override string Id
        {
            get
            {
                return PlaceId;
            }
        }

        public override LatLng LatLng
        {
            get
            {
                return PlaceLatLng;
            }
        }

        public override string Name
        {
            get
            {
                return PlaceName;
            }
        }

        public override OpeningHours OpeningHours
        {
            get
            {
                return null;
            }
        }

        public override string PhoneNumber
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the list instance that PlacePhotos holds. The confirm dialog uses only index 0,
        /// and a null or empty list means no photo is fetched.
        /// </summary>
        public override IList<PhotoMetadata> PhotoMetadatas
        {
            get
            {
                return PlacePhotos;
            }
        }

        public override PlusCode PlusCode
        {
            get
            {
                return null;
            }
        }

        public override Java.Lang.Integer PriceLevel
        {
            get
            {
                return null;
            }
        }

        public override Java.Lang.Double Rating
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The list adapter picks the row icon from these types; null makes it fall back to the
        /// default icon.
        /// </summary>
        public override IList<Type> Types
        {
            get
            {
                return PlaceTypes;
            }
        }

        public override Java.Lang.Integer UserRatingsTotal
        {
            get
            {
                return null;
            }
        }

        public override LatLngBounds Viewport
        {
            get
            {
                return null;
            }
        }

        public override Uri WebsiteUri
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Zero reports that the parcel holds no special contents such as file descriptors.
        /// </summary>
        public override int DescribeContents()
        {
            return 0;
        }

        public override void WriteToParcel(Parcel dest, [Android.Runtime.GeneratedEnum] ParcelableWriteFlags flags)
        {
        }
    }
}
