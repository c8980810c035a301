/*
 * Supplies two helpers for turning a picked place into JSON. PlacePickerContractResolver filters
 * Json.NET properties by name: it skips Java binding plumbing and ThresholdType, writes everything
 * else, and expands types that would serialize as one string into objects. PlaceToSerialize copies
 * the data from either an IPlace or a Google.Places.Place into plain .NET properties. Its text
 * fields are converted to strings with ToString, so the result can be serialized without walking
 * the Java objects behind it.
 */
using System;
using System.Collections.Generic;
using Android.Gms.Common.Apis;
using Android.Gms.Location.Places;
using Android.Gms.Maps.Model;
using Android.Net;
using Java.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PelviDor.Mobile.Application.Droid.Views.Maps.ContractResolver
{
    /// <summary>
    /// Used to serialize the place
    /// </summary>
    public class PlacePickerContractResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var properties = base.CreateProperties(type, memberSerialization);
            foreach (var property in properties)
            {
                switch (property.PropertyName)
                {
                    case "Handle":
                    case "Class":
                    case "JniPeerMembers":
                    case "ThresholdType":
                    case "JniIdentityHashCode":
                    case "PeerReference":
                        property.Ignored = true;
                        break;
                    default:
                        // Explicitly clearing Ignored means even members marked JsonIgnore are
                        // written; only the names above are skipped.
                        property.Ignored = false;
                        break;
                }
            }
            return properties;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            var contract = base.CreateContract(objectType);
            // A string contract would write the whole object as one string value; returning an
            // object contract instead lets CreateProperties above decide member by member what is
            // written.
            if (contract is JsonStringContract)
            {
                return CreateObjectContract(objectType);
            }
            return contract;
        }
    }

    /// <summary>
    /// Used to serialize the place
    /// </summary>
    public class PlaceToSerialize
    {
        /// <summary>
        /// A null text field stays null through the ?. calls instead of throwing; the remaining
        /// values are copied as they are.
        /// </summary>
        public PlaceToSerialize(IPlace place)
        {
            AddressFormatted = place.AddressFormatted?.ToString();
            AttributionsFormatted = place.AttributionsFormatted?.ToString();
            Id = place.Id;
            LatLng = place.LatLng;
            Locale = place.Locale;
            NameFormatted = place.NameFormatted?.ToString();
            PhoneNumberFormatted = place.PhoneNumberFormatted?.ToString();
            PlaceTypes = place.PlaceTypes;
            PriceLevel = place.PriceLevel;
            Rating = place.Rating;
            Viewport = place.Viewport;
            WebsiteUri = place.WebsiteUri;
        }

        /// <summary>
        /// Locale and PlaceTypes are left null by this constructor, and a missing price level or
        /// rating becomes 0, e.g. a place with no rating gives Rating 0.
        /// </summary>
        public PlaceToSerialize(Google.Places.Place place)
        {
            AddressFormatted = place.Address?.ToString();
            AttributionsFormatted = place.Attributions?.ToString();
            Id = place.Id;
            LatLng = place.LatLng;
            NameFormatted = place.Name;
            PhoneNumberFormatted = place.PhoneNumber;
            PriceLevel = place.PriceLevel != null ? place.PriceLevel.IntValue() : 0;
            // The rating keeps its fractional part, e.g. 4.6 stays 4.6, when stored in a float.
            Rating = place.Rating != null ? Convert.ToSingle(place.Rating) : 0;
            Viewport = place.Viewport;
            WebsiteUri = place.WebsiteUri;
        }

        public string AddressFormatted { get;  set; }

        public string AttributionsFormatted { get;  set; }

        public string Id { get;  set; }

        public LatLng LatLng { get;  set; }

        public Locale Locale { get;  set; }

        public string NameFormatted { get;  set; }

        public string PhoneNumberFormatted { get;  set; }

        public IList<Java.Lang.Integer> PlaceTypes { get;  set; }

        public int PriceLevel { get;  set; }

        public float Rating { get;  set; }

        public LatLngBounds Viewport { get; set; }

        public Android.Net.Uri WebsiteUri { get;  set; }
    }
}
