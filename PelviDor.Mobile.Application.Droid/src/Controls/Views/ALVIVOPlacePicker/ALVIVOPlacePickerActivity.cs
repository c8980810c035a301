/*
 * Hosts a full-screen place picker that lets the user choose a location on a Google map and
 * returns it to the calling activity. OnCreate reads the API key, country code and any starting or
 * saved location, builds the UI and asks for the map; OnMapReady then centers the camera and loads
 * nearby places through PlaceRepository. Results fill both a list and tagged map markers. Picking
 * a marker, a list entry, an autocomplete result or the map center opens a confirmation dialog,
 * and OnPlaceConfirmed sends the place back. Device location comes from the fused provider through
 * the OnSuccess and OnFailure callbacks, which retry a limited number of times before falling back
 * to the default location.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Gms.Location;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Gms.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.Constraints;
using Android.Support.Design.Widget;
using Android.Support.V4.Content.Res;
using Android.Support.V4.Graphics.Drawable;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Places;
using Java.Lang;
using PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses;
using PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.UI;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using IEnumerable = System.Collections.IEnumerable;
using Math = System.Math;
using String = System.String;
using Task = System.Threading.Tasks.Task;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker
{
    [Activity]
    public class ALVIVOPlacePickerActivity : AppCompatActivity, IOnMapReadyCallback, GoogleMap.IOnMarkerClickListener, View.IOnClickListener, AppBarLayout.IOnOffsetChangedListener, IOnFailureListener, IOnSuccessListener
    {
        const string TAG = "PlacePicker";
        private const String EXTRA_LOCATION = "extra_location";
        private const String EXTRA_RETURN_ACTUAL_LATLNG = "extra_return_actual_latlng";
        private const String STATE_CAMERA_POSITION = "state_camera_position";
        private const String STATE_LOCATION = "state_location";

        private const int AUTOCOMPLETE_REQUEST_CODE = 1001;

        private const String DIALOG_CONFIRM_PLACE_TAG = "dialog_place_confirm";

        /// <summary>
        /// Null until OnMapReady runs, so every method that can run earlier checks it before use.
        /// </summary>
        private GoogleMap _googleMap;
        /// <summary>
        /// Camera position restored from saved state; RestoreMapState applies it once the map is
        /// ready.
        /// </summary>
        private CameraPosition _cameraPosition;

        private bool _isLocationPermissionGranted = true;

        private LatLng _defaultLocation = new LatLng(37.4219999, -122.0862462);
        /// <summary>
        /// Center for camera moves, nearby searches and autocomplete bias. A saved-state value
        /// overrides the intent extra, and a device fix or a camera refresh replaces it later.
        /// </summary>
        private LatLng _lastKnownLocation;
        /// <summary>
        /// Placeholder only; OnCreate sets it to 17 before any camera move can use it.
        /// </summary>
        private float _defaultZoom = -1;
        /// <summary>
        /// Counts down once per null device location in OnSuccess and is never reset. After it
        /// reaches zero, every later null result goes straight to the snackbar.
        /// </summary>
        private int _maxLocationRetries = 3;
        private LatLng _selectedLatLng = new LatLng(0, 0);
        private string _googleApiKey = "";
        private string _countryCode = "ES";


        private RecyclerView.LayoutManager _recyclerViewLayoutManager;
        private RecyclerView _placePickerRecyclerView;
        private PlacePickerAdapter _placeAdapter;
        private ContentLoadingProgressBar _progressBar;
        private FusedLocationProviderClient _fusedLocationProviderClient;
        private PlaceConfirmDialogFragment _placeConfirmDialogFragment;

        /// <summary>
        /// Resolved from the MvvmCross container on every access, not cached.
        /// </summary>
        public ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Both values come from the launching intent; the key is used for Places SDK
            // initialization and each PlaceRepository.
            _googleApiKey = Intent.GetStringExtra("GoogleApiKey");
            _countryCode = Intent.GetStringExtra("CountryCode");

            // Retrieve location and camera position from saved instance state.
            SetContentView(Resource.Layout.ALVIVOPlacePickerLayout);


            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            // The intent extra is read first so that a saved-instance location, read next, takes
            // precedence after recreation.
            if (Intent.HasExtra(EXTRA_LOCATION))
            {
                _lastKnownLocation = (LatLng)Intent.GetParcelableExtra(EXTRA_LOCATION);
            }

            if (savedInstanceState != null && savedInstanceState.ContainsKey(STATE_LOCATION))
            {
                _lastKnownLocation = (LatLng)savedInstanceState.GetParcelable(STATE_LOCATION);
            }

            if (savedInstanceState != null && savedInstanceState.ContainsKey(STATE_CAMERA_POSITION))
            {
                _cameraPosition = (CameraPosition)savedInstanceState.GetParcelable(STATE_CAMERA_POSITION);
            }

            _fusedLocationProviderClient = LocationServices.GetFusedLocationProviderClient(this);

            _defaultZoom = 17;

            _placePickerRecyclerView = FindViewById<RecyclerView>(Resource.Id.activity_main_place_picker_recycler_view);

            _recyclerViewLayoutManager = new LinearLayoutManager(this);
            _placePickerRecyclerView.SetLayoutManager(_recyclerViewLayoutManager);

            // UI setup must come before GetMapAsync, because map callbacks show and hide
            // _progressBar, which InitializeUi assigns.
            InitializeUi();

            RestoreFragments();

            var mapFragment = SupportFragmentManager.FindFragmentById(Resource.Id.mapFragment) as SupportMapFragment;
            // The map is delivered asynchronously to OnMapReady; until then _googleMap stays null.
            mapFragment.GetMapAsync(this);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only autocomplete results that are Ok and carry data are handled; a cancelled search
            // leaves the map unchanged.
            if (requestCode == AUTOCOMPLETE_REQUEST_CODE)
            {
                if (resultCode == Result.Ok)
                {
                    if (data != null)
                    {
                        Place place = Autocomplete.GetPlaceFromIntent(data);
                        MoveCameraToSelectedPlace(place);
                        ShowConfirmPlacePopup(place);
                    }
                }

            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);
            MenuInflater.Inflate(Resource.Menu.ALVIVOPlacePickerMenu, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = Resource.Id.action_back;
            var idSearch = Resource.Id.action_search;

            // Back and search items are consumed here; any other item also closes the picker
            // before falling through to the base handler.
            if (id == item.ItemId)
            {
                Finish();

                return true;
            }
            else if (idSearch == item.ItemId)
            {
                RequestPlacesSearch();

                return true;
            }
            else
            {
                base.OnBackPressed();

                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // The camera is saved only once the map exists; the last known location is always
            // written, even when null.
            if (_googleMap != null)
            {
                outState.PutParcelable(STATE_CAMERA_POSITION, _googleMap.CameraPosition);
            }

            outState.PutParcelable(STATE_LOCATION, _lastKnownLocation);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            _googleMap = googleMap;

            // Registers this activity so marker taps reach OnMarkerClick.
            googleMap?.SetOnMarkerClickListener(this);

#pragma warning disable CS4014 // Como esta llamada no es monitoreada, la ejecución del método actual continúa antes de que se complete la llamada
            // Not awaited, so OnMapReady returns while the camera setup and nearby-place loading
            // continue in the background.
            InitMapAsync();
#pragma warning restore CS4014 // Como esta llamada no es monitoreada, la ejecución del método actual continúa antes de que se complete la llamada
        }

        public bool OnMarkerClick(Marker marker)
        {
            // Markers carry their Place in Tag, set in BindPlaces.
            Place place = marker.Tag as Place;

            ShowConfirmPlacePopup(place);

            // Returning true consumes the tap and suppresses the map's default marker behavior
            // (centering and info window). The default therefore runs only when the
            // setLocationOnMarkerClick resource is true.
            return !Resources.GetBoolean(Resource.Boolean.setLocationOnMarkerClick);
        }

        /// <summary>
        /// Replaces the list adapter and all map markers on each call. Places without coordinates
        /// still appear in the list but get no marker.
        /// </summary>
        public void BindPlaces(List<Place> places)
        {
            _placeAdapter = new PlacePickerAdapter(places, _placePickerRecyclerView, this);
            _placePickerRecyclerView.SetAdapter(_placeAdapter);

            // Clearing first keeps markers from a previous search from piling up.
            _googleMap?.Clear();
            foreach (Place place in places)
            {
                if (place.LatLng != null)
                {
                    MarkerOptions placeMarker = new MarkerOptions();
                    placeMarker.SetPosition(place.LatLng);
                    placeMarker.SetIcon(GetPlaceMarkerBitmap(place));
                    // The Place is stored on the marker so a tap can open its confirmation dialog.
                    _googleMap.AddMarker(placeMarker).Tag = place;
                }
            }
        }

        private LatLngBounds GetCurrentLatLngBounds()
        {
            // The SearchRadius integer resource is used as the distance in meters from the center
            // to each corner of the box.
            double distanceFromCenterToCorner = System.Convert.ToDouble(Resources.GetInteger(Resource.Integer.SearchRadius));
            LatLng center = null;
            if (_lastKnownLocation != null)
            {
                center = _lastKnownLocation;
            }
            else
            {
                center = _defaultLocation;
            }

            // Headings of 225 and 45 degrees give the southwest and northeast corners. Together
            // they form a square box around the center, about radius divided by √2 on each
            // half-side.
            LatLng southwestCorner = ComputeOffset(center, distanceFromCenterToCorner, 225.0);
            LatLng northeastCorner = ComputeOffset(center, distanceFromCenterToCorner, 45.0);
            return new LatLngBounds(southwestCorner, northeastCorner);
        }

        /// <summary>
        /// Finds the point reached by moving a distance in meters along a heading (degrees
        /// clockwise from north) on a sphere. The distance is first turned into an angle in radians
        /// by dividing by the Earth radius. For example, 1000 m becomes about 0.000157 rad, and a
        /// heading of 45 degrees moves that arc northeast.
        /// </summary>
        private LatLng ComputeOffset(LatLng from, double distance, double heading)
        {
            distance /= 6371009; // EARTH_RADIUS_METERS
            heading = Java.Lang.Math.ToRadians(heading);

            double fromLat = Java.Lang.Math.ToRadians(from.Latitude);
            double fromLng = Java.Lang.Math.ToRadians(from.Longitude);
            double cosDistance = Java.Lang.Math.Cos(distance);
            double sinDistance = Java.Lang.Math.Sin(distance);
            double sinFromLat = Java.Lang.Math.Sin(fromLat);
            double cosFromLat = Java.Lang.Math.Cos(fromLat);
            double sinLat = cosDistance * sinFromLat + sinDistance * cosFromLat * Math.Cos(heading);
            // Atan2 gives the longitude change with the correct sign for all headings. The result
            // is not normalized to the range -180 to 180.
            double dLng = Java.Lang.Math.Atan2(
                sinDistance * cosFromLat * Java.Lang.Math.Sin(heading),
                cosDistance - sinFromLat * sinLat);
            return new LatLng(Java.Lang.Math.ToDegrees(Java.Lang.Math.Asin(sinLat)), Java.Lang.Math.ToDegrees(fromLng + dLng));
        }

        private void GetDeviceLocation(bool animate)
        {
            try
            {
                // The last known location may be null inside a successful task. OnSuccess handles
                // that case by retrying.
                var locationResult = _fusedLocationProviderClient.LastLocation;

                if (locationResult != null)
                {
                    locationResult.AddOnFailureListener(this);
                    locationResult.AddOnSuccessListener(this);
                }
            }
            catch (Java.Lang.SecurityException e)
            {
                PelviDor.Mobile.Libraries.Logging.LoggingManager.Instance.ErrorAsync(e);
            }
        }

        /// <summary>
        /// Maps a place to an icon by trying each of its types in order as a drawable named
        /// ic_places_&lt;type&gt;. For example, a type named RESTAURANT looks up
        /// ic_places_restaurant. The first type with an existing drawable wins, and
        /// ic_places_generic is used when none match.
        /// </summary>
        public int GetPlaceDrawableRes(Place place)
        {
            string resourceType = "drawable";
            string packageName = CallingActivity.PackageName;

            foreach (Place.Type type in place.Types)
            {
                // A fixed en-US culture keeps the lowercase name, and thus the resource lookup,
                // independent of the device language.
                String plainTypeName = type.Name().ToLower(new CultureInfo("en-US"));
                int resourceId = Resources.GetIdentifier(string.Format("ic_places_{0}", plainTypeName), resourceType, packageName);
                // GetIdentifier returns 0 when no resource has that name.
                if (resourceId > 0)
                {
                    return resourceId;
                }
            }

            int defaultResourceId = Resource.Drawable.ic_places_generic;

            return defaultResourceId;
        }

        /// <summary>
        /// Builds a marker image by drawing the tinted place-type icon over the pin drawable, at
        /// the pin's intrinsic size.
        /// </summary>
        public BitmapDescriptor GetPlaceMarkerBitmap(Place place)
        {
            int width = 10;
            var drawable1 = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_location_pin, null);
            var drawable2 = ResourcesCompat.GetDrawable(Resources, GetPlaceDrawableRes(place), null);
            DrawableCompat.SetTint(drawable2, Resources.GetColor(Resource.Color.MarkerIconColor));

            var result = Bitmap.CreateBitmap(drawable1.IntrinsicWidth, drawable1.IntrinsicHeight, Bitmap.Config.Argb8888);

            var canvas = new Canvas(result);
            drawable1.SetBounds(0, 0, canvas.Width, canvas.Height);

            // Centers the 10-pixel icon horizontally and places it a third of the way down. For a
            // 96×144 pin, left = (96−10)/2 = 43 and top = (144−10)/3 = 44, so the icon covers
            // 43..53 by 44..54.
            int left = (canvas.Width - width) / 2;
            int top = (canvas.Height - width) / 3;

            int right = left + width;
            int bottom = top + width;

            drawable2.SetBounds(left, top, right, bottom);

            drawable1.Draw(canvas);
            drawable2.Draw(canvas);

            return BitmapDescriptorFactory.FromBitmap(result);
        }

        /// <summary>
        /// Handles the result of a single-location lookup: on success it confirms only the first
        /// place in the list.
        /// </summary>
        void HandlePlaceByLocation(PlacePickerResult result)
        {
            switch (result.Status)
            {
                case PlacePickerStatusEnum.LOADING:
                    _progressBar.Show();

                    break;

                case PlacePickerStatusEnum.SUCCESS:

                    if (result.Places != null) ShowConfirmPlacePopup(result.Places?.First());

                    _progressBar.Hide();

                    break;
                case PlacePickerStatusEnum.ERROR:

                    _progressBar.Hide();

                    break;

                case PlacePickerStatusEnum.NO_DATA:

                    PelviDor.Mobile.Libraries.Logging.LoggingManager.Instance.InfoAsync("No places data found...");

                    break;
            }
        }

        /// <summary>
        /// Handles the result of a nearby search: the progress bar follows the status, and a
        /// success binds the places to the list and map.
        /// </summary>
        void HandlePlacesLoaded(PlacePickerResult result)
        {
            switch (result.Status)
            {
                case PlacePickerStatusEnum.LOADING:
                    _progressBar.Show();

                    break;

                case PlacePickerStatusEnum.SUCCESS:
                    BindPlaces(result.Places);
                    _progressBar.Hide();

                    break;
                case PlacePickerStatusEnum.ERROR:
                    PelviDor.Mobile.Libraries.Logging.LoggingManager.Instance.InfoAsync(Resources.GetString(Resource.String.placeDetailsError));
                    _progressBar.Hide();
                    break;

                case PlacePickerStatusEnum.NO_DATA:
                    PelviDor.Mobile.Libraries.Logging.LoggingManager.Instance.InfoAsync("No places data found...");

                    break;
            }
        }

        /// <summary>
        /// Handle click events.
        /// </summary>
        /// <param name="v"></param>
        public async void OnClick(View v)
        {
            // The snackbar retry action also uses this listener; its button matches none of these
            // ids and reaches the final branch.
            if (v.Id == Resource.Id.updateLocation)
            {
                //Update Location
                GetDeviceLocation(true);
            }
            else if (v.Id == Resource.Id.cvContainer)
            {
                //Abrir popup búsqueda manual
                RequestPlacesSearch();
            }
            else if (v.Id == Resource.Id.btSelectVisible)
            {
                //Seleccionar lugar visible en mapa
                await SelectThisPlaceAsync();
            }
            else
            {
                //Update Location
                GetDeviceLocation(true);
            }
        }

        /// <summary>
        /// Handles changes to the appBarLayout scroll offset.
        /// </summary>
        /// <param name="appBarLayout"></param>
        /// <param name="verticalOffset"></param>
        public void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset)
        {
            // Fades the toolbar in as the app bar collapses. The alpha is |offset| / range, so an
            // offset of -50 with a range of 200 gives 0.25.
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            // A range of 0 would make the ratio undefined, so the alpha is left unchanged then.
            if (appBarLayout.TotalScrollRange != 0)
                toolbar.Alpha = Math.Abs((float)verticalOffset / appBarLayout.TotalScrollRange);
        }

        void InitializeUi()
        {
            // Same RecyclerView as _placePickerRecyclerView; its layout manager is replaced here
            // with a new one.
            var nearbyPlaceBottomSheetBehaviorView = FindViewById<RecyclerView>(Resource.Id.activity_main_place_picker_recycler_view);
            nearbyPlaceBottomSheetBehaviorView.SetLayoutManager(new LinearLayoutManager(this));

            var updateLocationBtn = FindViewById<FloatingActionButton>(Resource.Id.updateLocation);
            updateLocationBtn.SetOnClickListener(this);

            //Plain Text

            var txtViewChoose = FindViewById<TextView>(Resource.Id.txtViewChoose);
            if (txtViewChoose != null)
            {
                txtViewChoose.Text = TextSource.GetText("Label_item_PlacePickerSelectLocation");
            }

            var txtSearch = FindViewById<TextView>(Resource.Id.txtSearch);
            if (txtSearch != null)
            {
                txtSearch.Text = TextSource.GetText("Label_item_MapsSearch");
            }

            var txtAlternatively = FindViewById<TextView>(Resource.Id.txtAlternatively);
            if (txtAlternatively != null)
            {
                txtAlternatively.Text = TextSource.GetText("Label_item_AlternativelyChooseNearbyPlace");
            }


            View cardPlace = FindViewById<CardView>(Resource.Id.cvContainer);
            cardPlace.SetOnClickListener(this);


            var btPickLocation = FindViewById<ConstraintLayout>(Resource.Id.btSelectVisible);
            btPickLocation.SetOnClickListener(this);

            _progressBar = (ContentLoadingProgressBar)FindViewById(Resource.Id.pbPlaces);

            cardPlace.Visibility = ViewStates.Visible;

            var layout = FindViewById<AppBarLayout>(Resource.Id.app_bar);
            layout.AddOnOffsetChangedListener(this);

            var param = (layout.LayoutParameters as Android.Support.Design.Widget.CoordinatorLayout.LayoutParams);
            // A fresh behavior with a drag callback that always refuses, so the app bar only moves
            // with the scrolling content, not when dragged directly.
            param.Behavior = new AppBarLayout.Behavior();
            ((AppBarLayout.Behavior)param.Behavior).SetDragCallback(new MyDragCallBack());


            var contenMap = FindViewById<Android.Support.Design.Widget.CoordinatorLayout>(Resource.Id.coordinatorLayout);

            DisplayMetrics displayMetrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
            int height = displayMetrics.HeightPixels;
            // The app bar is sized to 68% of the screen height with integer math; for example,
            // 1920 px gives 1920*68/100 = 1305 px.
            int localHeight = (height * 68) / 100;
            param.Height = localHeight;

        }

        private async Task InitMapAsync()
        {
            // Applies map UI settings and any saved camera position before deciding where to
            // center.
            UpdateLocationUI();

            RestoreMapState();

            if (_isLocationPermissionGranted)
            {
                // With no location yet, the device is asked; OnSuccess then moves the camera and
                // loads places. With a known location, that location is used directly.
                if (_lastKnownLocation == null)
                {
                    GetDeviceLocation(false);
                }
                else
                {
                    SetDefaultLocation();
                    await LoadNearbyPlacesAsync();
                }
            }
            else
            {
                SetDefaultLocation();
            }
        }

        /// <summary>
        /// Initializes the Places SDK lazily with the API key, then searches around the last known
        /// location or the default one.
        /// </summary>
        async Task LoadNearbyPlacesAsync()
        {
            //Check if Places API is initialized.
            if (!PlacesApi.IsInitialized)
                PlacesApi.Initialize(ApplicationContext, _googleApiKey);

            // A new repository and Places client are created for each search.
            var repository = new PlaceRepository(PlacesApi.CreateClient(ApplicationContext), new GoogleMapsAPI(), _googleApiKey);

            PlacePickerResult result = await repository.GetNearbyPlacesAsync(_lastKnownLocation != null ? _lastKnownLocation : _defaultLocation);

            HandlePlacesLoaded(result);
        }

        /// <summary>
        /// Jumps without animation to the place at the default zoom; places without coordinates are
        /// ignored.
        /// </summary>
        void MoveCameraToSelectedPlace(Place place)
        {
            if (_googleMap != null && place.LatLng != null)
                _googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(place.LatLng, _defaultZoom));
        }

        /// <summary>
        /// Makes the current map center the new search origin before reloading nearby places.
        /// </summary>
        async Task RefreshNearbyPlacesAsync()
        {
            if (_googleMap != null && _googleMap.CameraPosition != null)
            {
                _lastKnownLocation = _googleMap?.CameraPosition.Target;

                await LoadNearbyPlacesAsync();
            }
        }

        void RequestPlacesSearch()
        {
            // Search is unavailable until a location is known, because the bias box is centered on
            // it.
            if (_lastKnownLocation == null) return;


            // These fields are all that the returned Place carries; markers, icons and the
            // confirmation dialog rely on name, coordinates and types.
            List<Place.Field> placesFields = new System.Collections.Generic.List<Place.Field>();
            placesFields.Add(Place.Field.Id);
            placesFields.Add(Place.Field.Name);
            placesFields.Add(Place.Field.Address);
            placesFields.Add(Place.Field.LatLng);
            placesFields.Add(Place.Field.Types);
            placesFields.Add(Place.Field.PhotoMetadatas);

            RectangularBounds bounds = RectangularBounds.NewInstance(GetCurrentLatLngBounds());

            // The overlay autocomplete is biased toward the search box and restricted to the
            // configured country; its result arrives in OnActivityResult.
            var intent = new Autocomplete.IntentBuilder(AutocompleteActivityMode.Overlay, placesFields)
              .SetLocationBias(bounds)
              .SetCountry(_countryCode)
              .Build(this);

            StartActivityForResult(intent, AUTOCOMPLETE_REQUEST_CODE);
        }

        void RestoreFragments()
        {
            var fragment = SupportFragmentManager.FindFragmentByTag(DIALOG_CONFIRM_PLACE_TAG) as PlaceConfirmDialogFragment;
        }

        void RestoreMapState()
        {
            if (_cameraPosition != null && _googleMap != null)
                _googleMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(_cameraPosition));
        }

        async Task SelectThisPlaceAsync()
        {
            // The point under the map center is the candidate.
            _selectedLatLng = _googleMap?.CameraPosition.Target;

            var repository = new PlaceRepository(PlacesApi.CreateClient(this), new GoogleMapsAPI(), _googleApiKey);

            var place = await repository.GetPlaceByLocationAsync(_selectedLatLng);

            // When reverse lookup finds nothing, a Place holding only the coordinates is built so
            // the user can still confirm a bare point.
            if (place != null)
            {
                RunOnUiThread(() => { ShowConfirmPlacePopup(place); });
            }
            else if (_selectedLatLng != null)
            {
                var builder = Place.InvokeBuilder();
                builder.SetLatLng(_selectedLatLng);

                RunOnUiThread(() => { ShowConfirmPlacePopup(builder.Build()); });
            }
        }

        void SetDefaultLocation()
        {
            // Falls back to the default location when none is known. This requires a ready map,
            // since _googleMap is used without a null check.
            LatLng latLng = _lastKnownLocation != null ? _lastKnownLocation : _defaultLocation;
            _googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(latLng, _defaultZoom));
        }

        void SetMapStyle()
        {
            if (BaseContext.Resources.Configuration.UiMode == UiMode.NightYes) return;

            try
            {
                if (_googleMap != null && !_googleMap.SetMapStyle(MapStyleOptions.LoadRawResourceStyle(this, Resource.Raw.mapstyle_night)))
                {
                    PelviDor.Mobile.Libraries.Logging.LoggingManager.Instance.InfoAsync("Style parsing failed.");
                }
            }
            catch (System.Exception ex)
            {
                PelviDor.Mobile.Libraries.Logging.LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        public void ShowConfirmPlacePopup(Place place)
        {
            _selectedLatLng = place.LatLng;

            // Each call creates a new dialog under the same tag. SetPlace is called after Show,
            // with the API key passed along.
            RunOnUiThread(() =>
            {
                try
                {
                    _placeConfirmDialogFragment = new PlaceConfirmDialogFragment(this);
                    _placeConfirmDialogFragment.OnCreateDialog(new Bundle());
                    _placeConfirmDialogFragment.Show(SupportFragmentManager, DIALOG_CONFIRM_PLACE_TAG);
                    _placeConfirmDialogFragment.SetPlace(place, _googleApiKey);

                }
                catch (IllegalStateException ilegalEx)
                {
                    PelviDor.Mobile.Libraries.Logging.LoggingManager.Instance.ErrorAsync(ilegalEx, "Error clearing stack.");
                }
            });
        }

        void UpdateLocationUI()
        {
            if (_googleMap != null)
            {
                // The map's own location button and toolbar are hidden; the floating
                // updateLocation button is used instead.
                _googleMap.UiSettings.MyLocationButtonEnabled = false;
                _googleMap.UiSettings.MapToolbarEnabled = false;

                if (_isLocationPermissionGranted)
                {
                    // The blue dot and the custom button are shown or hidden together, depending
                    // on the permission flag.
                    _googleMap.MyLocationEnabled = true;
                    FindViewById<FloatingActionButton>(Resource.Id.updateLocation).SetVisibility(ViewStates.Visible);
                }
                else
                {
                    _googleMap.MyLocationEnabled = false;
                    FindViewById<FloatingActionButton>(Resource.Id.updateLocation).SetVisibility(ViewStates.Gone);
                }
            }
        }

        /// <summary>
        /// A failed location request leaves the camera on the last known or default location, and
        /// nothing is loaded.
        /// </summary>
        public void OnFailure(Java.Lang.Exception e)
        {
            SetDefaultLocation();
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            var location = (Android.Locations.Location)result;

            // A null fix triggers up to three retries, then the default location and an indefinite
            // snackbar whose retry action goes back through OnClick.
            if (location == null)
            {
                if (_maxLocationRetries > 0)
                {
                    _maxLocationRetries--;
                    GetDeviceLocation(true);
                }
                else
                {
                    CoordinatorLayout layout = FindViewById<CoordinatorLayout>(Resource.Id.coordinatorLayout);
                    SetDefaultLocation();

                    //Show the error to the user.
                    Snackbar.Make(layout, Resource.String.noLocationFoundError, Snackbar.LengthIndefinite).SetAction(Resource.String.retryLocation, this).Show();
                }
            }
            else
            {
                // A valid fix replaces the stored location, animates the camera to it and starts a
                // nearby search without awaiting it.
                _lastKnownLocation = new LatLng(location.Latitude, location.Longitude);
                var cameraUpdate = CameraUpdateFactory.NewLatLngZoom(_lastKnownLocation, _defaultZoom);
                _googleMap?.AnimateCamera(cameraUpdate);

                var task = LoadNearbyPlacesAsync();
            }
        }

        /// <summary>
        /// Returns the confirmed Place to the caller as a parcelable extra under the key "lng",
        /// with result Ok.
        /// </summary>
        public void OnPlaceConfirmed(Google.Places.Place place)
        {
            Intent data = new Intent();
            data.PutExtra("lng", place);

            SetResult(Result.Ok, data);
            Finish();
        }

        public override void OnBackPressed()
        {
            // Finish after the base call makes sure the picker closes even if the base handler did
            // not.
            base.OnBackPressed();
            Finish();
        }


    }

    /// <summary>
    /// Drag callback that blocks direct dragging of the app bar; attached in InitializeUi.
    /// </summary>
    public class MyDragCallBack : Android.Support.Design.Widget.AppBarLayout.Behavior.DragCallback
    {
        public override bool CanDrag(Java.Lang.Object @object)
        {
            return false;
        }
    }
}
