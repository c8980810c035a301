// Stand-in for the Places SDKs written for this project (Google.Places and the older
// Android.Gms.Location.Places): places are the ones the host example registers with PlacesHost or
// finds with PlacesHost.Search (the geocoding service's streets); the autocomplete fragment hands
// the place the host example picks to its listener.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Google.Places
{
    using Task = Android.Gms.Tasks.Task;

    public sealed class AddressComponent : Java.Lang.Object
    {
        public AddressComponent(string name, string shortName, IList<string> types)
        {
            Name = name;
            ShortName = shortName;
            Types = types ?? new List<string>();
        }

        public string Name { get; }

        public string ShortName { get; }

        public IList<string> Types { get; }
    }

    public sealed class AddressComponents : Java.Lang.Object
    {
        readonly List<AddressComponent> _components;

        public AddressComponents(IEnumerable<AddressComponent> components)
        {
            _components = components.ToList();
        }

        public IList<AddressComponent> AsList() => _components;

        public static AddressComponents NewInstance(IList<AddressComponent> components) => new AddressComponents(components);
    }

    public class OpeningHours : Java.Lang.Object
    {
        public IList<string> WeekdayText { get; set; } = new List<string>();
    }

    public class PlusCode : Java.Lang.Object
    {
        public string CompoundCode { get; set; }

        public string GlobalCode { get; set; }
    }

    /// <summary>A photo of a place; the builder is abstract as in the binding (its members are overridable).</summary>
    public abstract class PhotoMetadata : Java.Lang.Object
    {
        public abstract string Attributions { get; }

        public abstract int Height { get; }

        public abstract int Width { get; }

        public abstract string ZzaValue { get; }

        public static Builder InvokeBuilder(string reference) => new SimpleBuilder().A(reference);

        public abstract class Builder : Java.Lang.Object
        {
            protected Builder()
            {
            }

            public abstract PhotoMetadata A();

            public abstract Builder A(string p0);

            public abstract Builder SetAttributions(string p0);

            public abstract Builder SetHeight(int p0);

            public abstract Builder SetWidth(int p0);

            public virtual PhotoMetadata Build() => A();
        }

        sealed class SimpleBuilder : Builder
        {
            readonly SimplePhoto _photo = new SimplePhoto();

            public override PhotoMetadata A() => _photo;

            public override Builder A(string p0)
            {
                _photo.Reference = p0;
                return this;
            }

            public override Builder SetAttributions(string p0)
            {
                _photo.AttributionsText = p0;
                return this;
            }

            public override Builder SetHeight(int p0)
            {
                _photo.HeightValue = p0;
                return this;
            }

            public override Builder SetWidth(int p0)
            {
                _photo.WidthValue = p0;
                return this;
            }
        }

        sealed class SimplePhoto : PhotoMetadata
        {
            internal string Reference;
            internal string AttributionsText;
            internal int HeightValue;
            internal int WidthValue;

            public override string Attributions => AttributionsText;

            public override int Height => HeightValue;

            public override int Width => WidthValue;

            public override string ZzaValue => Reference;
        }
    }

    /// <summary>A place (Places SDK): abstract as in the binding; Place.InvokeBuilder() makes one.</summary>
    public abstract class Place : Java.Lang.Object, IParcelable
    {
        public abstract string Id { get; }

        public abstract string Name { get; }

        public abstract string Address { get; }

        public abstract AddressComponents AddressComponents { get; }

        public abstract IList<string> Attributions { get; }

        public abstract LatLng LatLng { get; }

        public abstract LatLngBounds Viewport { get; }

        public abstract string PhoneNumber { get; }

        public abstract Java.Lang.Integer PriceLevel { get; }

        public abstract Java.Lang.Double Rating { get; }

        public abstract Java.Lang.Integer UserRatingsTotal { get; }

        public abstract Android.Net.Uri WebsiteUri { get; }

        public abstract IList<Type> Types { get; }

        public abstract IList<PhotoMetadata> PhotoMetadatas { get; }

        public abstract OpeningHours OpeningHours { get; }

        public abstract PlusCode PlusCode { get; }

        public static Builder InvokeBuilder() => new Builder();

        public abstract int DescribeContents();

        public abstract void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags);

        public override string ToString() => "Place{" + Id + ", " + Name + ", " + Address + "}";

        sealed class BuiltPlace : Place
        {
            internal string IdValue;
            internal string NameValue;
            internal string AddressValue;
            internal AddressComponents AddressComponentsValue;
            internal IList<string> AttributionsValue;
            internal LatLng LatLngValue;
            internal LatLngBounds ViewportValue;
            internal string PhoneNumberValue;
            internal Java.Lang.Integer PriceLevelValue;
            internal Java.Lang.Double RatingValue;
            internal Android.Net.Uri WebsiteUriValue;
            internal IList<Type> TypesValue;
            internal IList<PhotoMetadata> PhotoMetadatasValue;
            internal OpeningHours OpeningHoursValue;

            public override string Id => IdValue;

            public override string Name => NameValue;

            public override string Address => AddressValue;

            public override AddressComponents AddressComponents => AddressComponentsValue;

            public override IList<string> Attributions => AttributionsValue;

            public override LatLng LatLng => LatLngValue;

            public override LatLngBounds Viewport => ViewportValue;

            public override string PhoneNumber => PhoneNumberValue;

            public override Java.Lang.Integer PriceLevel => PriceLevelValue;

            public override Java.Lang.Double Rating => RatingValue;

            /// <summary>
            /// This stub's place always gives null for UserRatingsTotal and PlusCode, and its
            /// builder has no setters for them, unlike the Places SDK, whose Place.Builder can set
            /// both.
            /// </summary>
            public override Java.Lang.Integer UserRatingsTotal => null;

            public override Android.Net.Uri WebsiteUri => WebsiteUriValue;

            public override IList<Type> Types => TypesValue;

            public override IList<PhotoMetadata> PhotoMetadatas => PhotoMetadatasValue;

            public override OpeningHours OpeningHours => OpeningHoursValue;

            public override PlusCode PlusCode => null;

            public override int DescribeContents() => 0;

            public override void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteParcelable(this, flags);
        }

        public class Builder : Java.Lang.Object
        {
            readonly BuiltPlace _place = new BuiltPlace();

            public Builder SetId(string id)
            {
                _place.IdValue = id;
                return this;
            }

            public Builder SetName(string name)
            {
                _place.NameValue = name;
                return this;
            }

            public Builder SetAddress(string address)
            {
                _place.AddressValue = address;
                return this;
            }

            public Builder SetAddressComponents(AddressComponents components)
            {
                _place.AddressComponentsValue = components;
                return this;
            }

            public Builder SetAttributions(IList<string> attributions)
            {
                _place.AttributionsValue = attributions;
                return this;
            }

            public Builder SetLatLng(LatLng latLng)
            {
                _place.LatLngValue = latLng;
                return this;
            }

            public Builder SetViewport(LatLngBounds viewport)
            {
                _place.ViewportValue = viewport;
                return this;
            }

            public Builder SetPhoneNumber(string phoneNumber)
            {
                _place.PhoneNumberValue = phoneNumber;
                return this;
            }

            public Builder SetPriceLevel(Java.Lang.Integer priceLevel)
            {
                _place.PriceLevelValue = priceLevel;
                return this;
            }

            public Builder SetRating(Java.Lang.Double rating)
            {
                _place.RatingValue = rating;
                return this;
            }

            public Builder SetWebsiteUri(Android.Net.Uri websiteUri)
            {
                _place.WebsiteUriValue = websiteUri;
                return this;
            }

            public Builder SetTypes(IList<Type> types)
            {
                _place.TypesValue = types;
                return this;
            }

            public Builder SetPhotoMetadatas(IList<PhotoMetadata> photoMetadatas)
            {
                _place.PhotoMetadatasValue = photoMetadatas;
                return this;
            }

            public Builder SetOpeningHours(OpeningHours openingHours)
            {
                _place.OpeningHoursValue = openingHours;
                return this;
            }

            /// <summary>
            /// Build hands back the one place this builder has been filling, so a second Build
            /// gives the same object and later setters still change it, unlike the Places SDK,
            /// whose builder makes a new immutable place on each build.
            /// </summary>
            public Place Build() => _place;
        }

        /// <summary>The fields a request asks for.</summary>
        public sealed class Field : Java.Lang.Object
        {
            readonly string _name;

            Field(string name)
            {
                _name = name;
            }

            public static Field Address { get; } = new Field("ADDRESS");

            public static Field AddressComponents { get; } = new Field("ADDRESS_COMPONENTS");

            public static Field Id { get; } = new Field("ID");

            public static Field LatLng { get; } = new Field("LAT_LNG");

            public static Field Name { get; } = new Field("NAME");

            public static Field PhotoMetadatas { get; } = new Field("PHOTO_METADATAS");

            public static Field Types { get; } = new Field("TYPES");

            public static Field Viewport { get; } = new Field("VIEWPORT");

            public static Field PhoneNumber { get; } = new Field("PHONE_NUMBER");

            public static Field WebsiteUri { get; } = new Field("WEBSITE_URI");

            public override string ToString() => _name;
        }

        /// <summary>The place types (Place.Type.Values() lists them).</summary>
        public sealed class Type : Java.Lang.Object
        {
            static readonly List<Type> _all = new List<Type>();
            readonly string _name;

            Type(string name)
            {
                _name = name;
                _all.Add(this);
            }

            public static Type Other { get; } = new Type("OTHER");

            public static Type Establishment { get; } = new Type("ESTABLISHMENT");

            public static Type PointOfInterest { get; } = new Type("POINT_OF_INTEREST");

            public static Type StreetAddress { get; } = new Type("STREET_ADDRESS");

            public static Type Route { get; } = new Type("ROUTE");

            public static Type Premise { get; } = new Type("PREMISE");

            public static Type Locality { get; } = new Type("LOCALITY");

            public static Type PostalCode { get; } = new Type("POSTAL_CODE");

            public static Type Country { get; } = new Type("COUNTRY");

            public static Type Political { get; } = new Type("POLITICAL");

            public static Type Store { get; } = new Type("STORE");

            public static Type Restaurant { get; } = new Type("RESTAURANT");

            public static Type Cafe { get; } = new Type("CAFE");

            public static Type Bank { get; } = new Type("BANK");

            public static Type Pharmacy { get; } = new Type("PHARMACY");

            public static Type PostOffice { get; } = new Type("POST_OFFICE");

            public static Type GasStation { get; } = new Type("GAS_STATION");

            public static Type Lodging { get; } = new Type("LODGING");

            public static Type Parking { get; } = new Type("PARKING");

            /// <summary>
            /// Values lists only the nineteen types declared above, in declaration order, far fewer
            /// than the Places SDK's Place.Type enum.
            /// </summary>
            public static Type[] Values() => _all.ToArray();

            public string Name() => _name;

            public override string ToString() => _name;
        }
    }

    public sealed class RectangularBounds : Java.Lang.Object
    {
        RectangularBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }

        public LatLng Northeast { get; }

        public static RectangularBounds NewInstance(LatLngBounds bounds) => new RectangularBounds(bounds.Southwest, bounds.Northeast);

        public static RectangularBounds NewInstance(LatLng southwest, LatLng northeast) => new RectangularBounds(southwest, northeast);
    }

    public sealed class AutocompleteActivityMode : Java.Lang.Object
    {
        readonly string _name;

        AutocompleteActivityMode(string name)
        {
            _name = name;
        }

        public static AutocompleteActivityMode Fullscreen { get; } = new AutocompleteActivityMode("FULLSCREEN");

        public static AutocompleteActivityMode Overlay { get; } = new AutocompleteActivityMode("OVERLAY");

        public override string ToString() => _name;
    }

    /// <summary>
    /// The autocomplete screen: it is another app's screen here, so the host example answers its
    /// intent (ActivityThread.ExternalIntentHandler) with ResultFor(place).
    /// </summary>
    public static class Autocomplete
    {
        public const string Action = "com.google.android.libraries.places.widget.AUTOCOMPLETE";
        const string ExtraPlace = "places/selected_place";
        const string ExtraStatus = "places/status";

        public static Place GetPlaceFromIntent(Intent intent) => intent?.GetParcelableExtra(ExtraPlace) as Place;

        public static Statuses GetStatusFromIntent(Intent intent) => intent?.GetParcelableExtra(ExtraStatus) as Statuses ?? new Statuses(CommonStatusCodes.Error);

        public static Intent ResultFor(Place place) => new Intent().PutExtra(ExtraPlace, place);

        public sealed class IntentBuilder : Java.Lang.Object
        {
            readonly Intent _intent = new Intent(Action);

            public IntentBuilder(AutocompleteActivityMode mode, IList<Place.Field> placeFields)
            {
                _intent.PutExtra("places/mode", mode.ToString());
                _intent.PutExtra("places/fields", placeFields.Select(f => f.ToString()).ToArray());
            }

            public IntentBuilder SetLocationBias(RectangularBounds bounds)
            {
                _intent.PutExtra("places/bias", new[] { bounds.Southwest.Latitude, bounds.Southwest.Longitude, bounds.Northeast.Latitude, bounds.Northeast.Longitude }.Select(d => d.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray());
                return this;
            }

            public IntentBuilder SetCountry(string country)
            {
                _intent.PutExtra("places/country", country);
                return this;
            }

            public IntentBuilder SetInitialQuery(string query)
            {
                _intent.PutExtra("places/query", query);
                return this;
            }

            /// <summary>
            /// The context is ignored and the intent carries only the implicit action, unlike the
            /// Places SDK, which aims the intent at its own autocomplete activity inside the app;
            /// here another app has to answer it.
            /// </summary>
            public Intent Build(Context context) => new Intent(_intent);
        }
    }

    public interface IPlaceSelectionListener : IJavaObject
    {
        void OnError(Statuses status);

        void OnPlaceSelected(Place place);
    }

    public class FetchPhotoRequest : Java.Lang.Object
    {
        public PhotoMetadata PhotoMetadata { get; private set; }

        public Java.Lang.Integer MaxWidth { get; private set; }

        public Java.Lang.Integer MaxHeight { get; private set; }

        public static Builder InvokeBuilder(PhotoMetadata photoMetadata) => new Builder(photoMetadata);

        public static FetchPhotoRequest NewInstance(PhotoMetadata photoMetadata) => new Builder(photoMetadata).Build();

        public class Builder : Java.Lang.Object
        {
            readonly FetchPhotoRequest _request = new FetchPhotoRequest();

            internal Builder(PhotoMetadata photoMetadata)
            {
                _request.PhotoMetadata = photoMetadata;
            }

            public Builder SetMaxWidth(Java.Lang.Integer maxWidth)
            {
                _request.MaxWidth = maxWidth;
                return this;
            }

            public Builder SetMaxHeight(Java.Lang.Integer maxHeight)
            {
                _request.MaxHeight = maxHeight;
                return this;
            }

            public FetchPhotoRequest Build() => _request;
        }
    }

    public class FetchPhotoResponse : Java.Lang.Object
    {
        public FetchPhotoResponse(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }

    public class FetchPlaceRequest : Java.Lang.Object
    {
        public string PlaceId { get; private set; }

        public IList<Place.Field> PlaceFields { get; private set; }

        public static FetchPlaceRequest NewInstance(string placeId, IList<Place.Field> placeFields) => new FetchPlaceRequest { PlaceId = placeId, PlaceFields = placeFields };
    }

    public class FetchPlaceResponse : Java.Lang.Object
    {
        public FetchPlaceResponse(Place place)
        {
            Place = place;
        }

        public Place Place { get; }
    }

    public interface IPlacesClient : IJavaObject
    {
        Task FetchPhoto(FetchPhotoRequest request);

        Task FetchPlace(FetchPlaceRequest request);
    }

    /// <summary>The host example's places: the picker, the autocomplete and place fetches use them.</summary>
    public static class PlacesHost
    {
        static readonly List<Place> _places = new List<Place>();

        public static IReadOnlyList<Place> Known
        {
            get
            {
                lock (_places)
                {
                    return _places.ToList();
                }
            }
        }

        public static void Add(Place place)
        {
            lock (_places)
            {
                _places.RemoveAll(p => p.Id == place.Id);
                _places.Add(place);
            }
        }

        /// <summary>A photo the host example gives for photo fetches (a small blank one when none).</summary>
        public static Func<PhotoMetadata, Bitmap> PhotoSource { get; set; }

        internal static Place Find(string id) => Known.FirstOrDefault(p => p.Id == id);

        /// <summary>
        /// The places for a typed text: the search asks the geocoding web service (through the
        /// network's proxy setting; here its replacement, stubs/Geocoder, with its list of streets)
        /// and keeps the places it finds, so that fetching them by id finds them too.
        /// </summary>
        public static IList<Place> Search(string text)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                var answer = System.Text.Json.Nodes.JsonNode.Parse(client.GetStringAsync("http://maps.googleapis.com/maps/api/geocode/json?address=" + Uri.EscapeDataString(text ?? string.Empty)).Result);
                var places = new List<Place>();
                foreach (var result in answer["results"]?.AsArray() ?? new System.Text.Json.Nodes.JsonArray())
                {
                    var location = result["geometry"]["location"];
                    var components = result["address_components"].AsArray()
                        .Select(c => new AddressComponent((string)c["long_name"], (string)c["short_name"], c["types"].AsArray().Select(t => (string)t).ToList()))
                        .ToList();
                    var address = (string)result["formatted_address"];
                    var place = Place.InvokeBuilder()
                        .SetId((string)result["place_id"])
                        .SetName(address.Split(',')[0])
                        .SetAddress(address)
                        .SetAddressComponents(AddressComponents.NewInstance(components))
                        .SetLatLng(new LatLng((double)location["lat"], (double)location["lng"]))
                        .SetTypes(new List<Place.Type> { Place.Type.Route })
                        .Build();
                    Add(place);
                    places.Add(place);
                }
                return places;
            }
        }
    }

    internal sealed class PlacesClient : Java.Lang.Object, IPlacesClient
    {
        public Task FetchPhoto(FetchPhotoRequest request)
        {
            // The returned task is already complete, unlike the Places SDK, which finishes it
            // later after a network fetch; the size limits of the request are ignored, and without
            // a PhotoSource the photo is a blank bitmap at least one pixel on each side.
            var photo = PlacesHost.PhotoSource?.Invoke(request.PhotoMetadata) ?? Bitmap.CreateBitmap(Math.Max(1, request.PhotoMetadata?.Width ?? 1), Math.Max(1, request.PhotoMetadata?.Height ?? 1), Bitmap.Config.Argb8888);
            return Task.FromResult(new FetchPhotoResponse(photo));
        }

        public Task FetchPlace(FetchPlaceRequest request)
        {
            var place = PlacesHost.Find(request.PlaceId);
            // The requested place fields are ignored and the whole stored place comes back, unlike
            // the Places SDK, which fills in only the fields asked for; the task is also already
            // complete when returned.
            return place == null
                ? Task.FromException(new ApiException(new Statuses(9011, "NOT_FOUND")))
                : Task.FromResult(new FetchPlaceResponse(place));
        }
    }

    /// <summary>The Places SDK's entry point (bound as PlacesApi).</summary>
    public static class PlacesApi
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The key and locale are ignored here and only the initialized flag is set, whereas the
        /// Places SDK sends the key with its requests and uses the locale for the results.
        /// </summary>
        public static void Initialize(Context context, string apiKey) => IsInitialized = true;

        public static void Initialize(Context context, string apiKey, Java.Util.Locale locale) => IsInitialized = true;

        public static IPlacesClient CreateClient(Context context)
        {
            if (!IsInitialized)
            {
                throw new Java.Lang.IllegalStateException("Places must be initialized first.");
            }
            return new PlacesClient();
        }
    }

    /// <summary>The autocomplete box: the host example picks a place with SelectPlace.</summary>
    public class AutocompleteSupportFragment : Android.Support.V4.App.Fragment
    {
        IPlaceSelectionListener _listener;

        public AutocompleteSupportFragment()
        {
        }

        protected AutocompleteSupportFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Text { get; private set; }

        public string Hint { get; private set; }

        public IList<Place.Field> PlaceFields { get; private set; } = new List<Place.Field>();

        public static AutocompleteSupportFragment NewInstance() => new AutocompleteSupportFragment();

        /// <summary>
        /// The view is a bare text box: typing in it shows no suggestions and opens no autocomplete
        /// screen, unlike the Places SDK's fragment. A place reaches the listener only through
        /// SelectPlace, and an error only through Fail.
        /// </summary>
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new EditText(inflater.Context);

        public AutocompleteSupportFragment SetPlaceFields(IList<Place.Field> placeFields)
        {
            PlaceFields = placeFields;
            return this;
        }

        public AutocompleteSupportFragment SetHint(string hint)
        {
            Hint = hint;
            return this;
        }

        public AutocompleteSupportFragment SetText(string text)
        {
            Text = text;
            return this;
        }

        /// <summary>
        /// The country is dropped here, so it restricts nothing, unlike the Places SDK, where it
        /// limits the suggestions to that country.
        /// </summary>
        public AutocompleteSupportFragment SetCountry(string country) => this;

        /// <summary>
        /// The bias is dropped here, unlike the Places SDK, where it favours suggestions inside the
        /// given area.
        /// </summary>
        public AutocompleteSupportFragment SetLocationBias(Java.Lang.Object locationBias) => this;

        public void SetOnPlaceSelectedListener(IPlaceSelectionListener listener) => _listener = listener;

        /// <summary>The user picks a place from the suggestions.</summary>
        public void SelectPlace(Place place)
        {
            Text = place?.Address ?? place?.Name;
            _listener?.OnPlaceSelected(place);
        }

        /// <summary>The suggestions fail (for example without network).</summary>
        public void Fail(Statuses status) => _listener?.OnError(status);
    }
}

namespace Android.Gms.Location.Places
{
    /// <summary>A place of the older Places API.</summary>
    public interface IPlace : IJavaObject
    {
        Java.Lang.ICharSequence AddressFormatted { get; }

        Java.Lang.ICharSequence AttributionsFormatted { get; }

        string Id { get; }

        LatLng LatLng { get; }

        Java.Util.Locale Locale { get; }

        Java.Lang.ICharSequence NameFormatted { get; }

        Java.Lang.ICharSequence PhoneNumberFormatted { get; }

        IList<Java.Lang.Integer> PlaceTypes { get; }

        int PriceLevel { get; }

        float Rating { get; }

        LatLngBounds Viewport { get; }

        Android.Net.Uri WebsiteUri { get; }
    }

    /// <summary>An older-API place made from a Places SDK place.</summary>
    public sealed class LegacyPlace : Java.Lang.Object, IPlace, IParcelable
    {
        readonly Google.Places.Place _place;

        public LegacyPlace(Google.Places.Place place)
        {
            _place = place;
        }

        static Java.Lang.ICharSequence Text(string s) => s == null ? null : new Java.Lang.String(s);

        public Java.Lang.ICharSequence AddressFormatted => Text(_place.Address);

        public Java.Lang.ICharSequence AttributionsFormatted => Text(_place.Attributions == null ? null : string.Join(", ", _place.Attributions));

        public string Id => _place.Id;

        public LatLng LatLng => _place.LatLng;

        public Java.Util.Locale Locale => Java.Util.Locale.Default;

        public Java.Lang.ICharSequence NameFormatted => Text(_place.Name);

        public Java.Lang.ICharSequence PhoneNumberFormatted => Text(_place.PhoneNumber);

        /// <summary>
        /// Always an empty list here, whatever types the wrapped place has, unlike the older Places
        /// API, which gave the place's type codes.
        /// </summary>
        public IList<Java.Lang.Integer> PlaceTypes => new List<Java.Lang.Integer>();

        public int PriceLevel => _place.PriceLevel?.IntValue() ?? -1;

        public float Rating => (float)(_place.Rating?.DoubleValue() ?? -1);

        public LatLngBounds Viewport => _place.Viewport;

        public Android.Net.Uri WebsiteUri => _place.WebsiteUri;

        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteParcelable(this, flags);
    }
}

namespace Android.Gms.Location.Places.UI
{
    /// <summary>The older autocomplete screen: its result intent carries the chosen place.</summary>
    public static class PlaceAutocomplete
    {
        public const int ModeFullscreen = 1;
        public const int ModeOverlay = 2;
        public const int ResultError = 2;
        internal const string ExtraPlace = "com.google.android.gms.location.places.ui.PLACE";
        internal const string ExtraStatus = "com.google.android.gms.location.places.ui.STATUS";

        public static IPlace GetPlace(Context context, Intent intent) => intent?.GetParcelableExtra(ExtraPlace) as IPlace;

        public static Statuses GetStatus(Context context, Intent intent) => intent?.GetParcelableExtra(ExtraStatus) as Statuses ?? new Statuses(CommonStatusCodes.Error);

        /// <summary>The result intent the host example returns for a chosen place.</summary>
        public static Intent ResultFor(Google.Places.Place place) => new Intent().PutExtra(ExtraPlace, new LegacyPlace(place));
    }

    /// <summary>The obfuscated base of the picker screens: it reads the status of a result intent.</summary>
    public static class Zza
    {
        public static Statuses GetStatus(Context context, Intent intent) => PlaceAutocomplete.GetStatus(context, intent);

        public static IPlace GetPlace(Context context, Intent intent) => PlaceAutocomplete.GetPlace(context, intent);
    }

    public static class PlacePicker
    {
        public const int ResultError = 2;

        public static IPlace GetPlace(Context context, Intent intent) => PlaceAutocomplete.GetPlace(context, intent);

        public static Statuses GetStatus(Context context, Intent intent) => PlaceAutocomplete.GetStatus(context, intent);
    }
}
