/*
 * Shows a confirmation dialog for a place chosen in the place picker. The dialog holds a static
 * map image of the place's coordinates, the first Places photo when there is one, and localized
 * select and change buttons. The hosting picker activity passes itself to the constructor,
 * OnCreateDialog inflates the layout and builds the dialog, and SetPlace fills it with the place
 * and the API key. Pressing the select button hands the stored place back to the activity through
 * OnPlaceConfirmed.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.Transitions;
using Android.Support.V7.App;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using MvvmCross.Localization;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross.Platforms.Android;
using System;
using System.Text;
using System.Linq;
using System.Globalization;
using Android.Util;
using Google.Places;
using Java.Net;
using Java.Security;
using Javax.Crypto;
using Javax.Crypto.Spec;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker
{
    public class PlaceConfirmDialogFragment : AppCompatDialogFragment
    {
        private const string TAG = "Ping#PlaceConfirmDialog";
        private const string ARG_PLACE = "arg_place";

        private readonly Context _context;
        /// <summary>
        /// Set only by SetPlace. It is read by the select button handler, the map URL builder and
        /// the photo fetch.
        /// </summary>
        private Place _place;
        private View _view;
        private AlertDialog _dialog;
        /// <summary>
        /// Key used both for the static map URL and for Places SDK initialization.
        /// </summary>
        private string _googleApiKey;
        private ALVIVOPlacePickerActivity _alviVoPlacePickerActivity;

        public ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        /// <summary>
        /// The context must be an ALVIVOPlacePickerActivity: the cast throws InvalidCastException
        /// otherwise, and the activity is needed later for OnPlaceConfirmed.
        /// </summary>
        public PlaceConfirmDialogFragment(Context context)
        {
            _context = context;
            _alviVoPlacePickerActivity = (ALVIVOPlacePickerActivity)context;
        }

        /// <summary>
        /// Builds the dialog with SetCancelable(false), which blocks closing it by the back key or
        /// by touching outside. Returns null when the layout fails to inflate.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Get Parent Activity to access UI elements
            var parentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

            var layoutInflater = ((LayoutInflater)this._context.GetSystemService(Context.LayoutInflaterService));
            _view = layoutInflater.Inflate(Resource.Layout.fragment_place_confirm_dialog, null);

            if (_view != null)
            {
                var builder = new AlertDialog.Builder(_context);
                builder.SetView(_view);
                builder.SetTitle("");

                builder.SetCancelable(false);

                builder.SetNegativeButton(TextSource.GetText("Label_item_ChangeLocation"), ButtonCancelClick);
                builder.SetPositiveButton(TextSource.GetText("Label_item_SelectLocation"), ButtonOkClick);

                _dialog = builder.Create();

                // SetPlace looks up child views in _view, so it can only run once the layout
                // exists. A place stored earlier is replayed here into the new view.
                if (_place != null)
                {
                    SetPlace(_place, _googleApiKey);
                }

                return _dialog;
            }

            return null;
        }

        /// <summary>
        /// Adds no action of its own, so nothing is passed to the activity.
        /// </summary>
        private void ButtonCancelClick(object sender, EventArgs e)
        {
        }

        private void ButtonOkClick(object sender, EventArgs e)
        {
            _alviVoPlacePickerActivity.OnPlaceConfirmed(_place);
        }

        /// <summary>
        /// Loads the static map for the current place into the map image view with FFImageLoading.
        /// A missing view skips the load, and load errors are logged and swallowed, so they never
        /// reach the caller.
        /// </summary>
        private async Task FetchPlaceMapAsync()
        {
            var photoImageView = _view.FindViewById<ImageView>(Resource.Id.fragment_place_photo_map_imageview);

            if (photoImageView != null)
            {
                try
                {
                    var url = GetFinalMapUrl();

                    await ImageService.Instance.LoadUrl(url)
                        .IntoAsync(photoImageView);
                }
                catch (Exception de)
                {
                    LoggingManager.Instance.ErrorAsync(de);
                }
            }
        }

        /// <summary>
        /// Uses only the first photo metadata. The Places SDK is initialized with the stored key
        /// only when it is not yet initialized, then a PlaceRepository loads the photo into the
        /// given view. A null or empty list instead hides the photo view through
        /// HandlePlacePhotoLoaded.
        /// </summary>
        private void FetchPlacePhoto(ImageView photoImageView)
        {
            var photoMetadatas = _place.PhotoMetadatas;

            // Get the first photo in the list.
            if (photoMetadatas != null && photoMetadatas.Count() > 0)
            {
                var photoMetadata = photoMetadatas[0];

                if (!PlacesApi.IsInitialized)
                {
                    PlacesApi.Initialize(_context, _googleApiKey);
                }

                var placeRepository = new PlaceRepository(
                    PlacesApi.CreateClient(_context),
                    new GoogleMapsAPI(),
                    _googleApiKey);

                placeRepository.GetPlacePhoto(photoMetadata, photoImageView);
            }
            else
            {
                HandlePlacePhotoLoaded(_view, PlacePickerStatusEnum.NO_DATA, null);
            }
        }

        /// <summary>
        /// Builds a 640x320 static map URL with a red marker at the place. Coordinates use the
        /// invariant culture and six decimals, so latitude 40.4168 and longitude -3.7038 give
        /// markers=color:red|40.416800,-3.703800 on any device locale.
        /// </summary>
        private string GetFinalMapUrl()
        {
            return string.Format(CultureInfo.InvariantCulture, "https://maps.googleapis.com/maps/api/staticmap?size=" + 640 + "x" + 320 +
                "&markers=color:red|{0:0.000000},{1:0.000000}&key=" +
                _googleApiKey, _place.LatLng.Latitude, _place.LatLng.Longitude);
        }

        private string SignUrl(string inputUrl, string inputKey)
        {
            URL url;
            try
            {
                url = new URL(inputUrl);
            }
            catch (MalformedURLException mue)
            {
                Log.Error(TAG, "Could not parse the input URL");
                return inputUrl;
            }

            url = new URI(url.Protocol, url.UserInfo, url.Host, url.Port, url.Path, url.Query, url.Ref).ToURL();

            var key = Base64.Decode(inputKey, Base64Flags.UrlSafe);

            // Sign URL
            try
            {
                var finalSignature = SignRequest(url.Path, url.Query, key);

                return inputUrl + "&signature=" + finalSignature;
            }
            catch (Exception ex)
            {
                Log.Error(TAG, "Could not sign the URL. ${ex.message}");
                return inputUrl;
            }
        }

        private string SignRequest(string path, string query, byte[] key)
        {
            const string hmacAlgorithm = "HmacSHA1";

            var requestToSign = $"{path}?{query}";

            var sha1Key = new SecretKeySpec(key, hmacAlgorithm);
            var mac = Mac.GetInstance(hmacAlgorithm);
            mac.Init(sha1Key);

            var requestBytes = Encoding.ASCII.GetBytes(requestToSign.ToArray());
            var sigBytes = mac.DoFinal(requestBytes);

            return Base64.EncodeToString(sigBytes, Base64Flags.UrlSafe);
        }

        /// <summary>
        /// On SUCCESS it shows the bitmap in the photo view, with a delayed transition rooted at
        /// contentView that animates the layout change. Any other status hides the view so it takes
        /// no space.
        /// </summary>
        private void HandlePlacePhotoLoaded(View contentView, PlacePickerStatusEnum status, Bitmap Bitmap)
        {
            var photoImageView = _view.FindViewById<ImageView>(Resource.Id.fragment_place_photo_imageview);

            if (status == PlacePickerStatusEnum.SUCCESS)
            {
                TransitionManager.BeginDelayedTransition(contentView as ViewGroup);
                photoImageView.Visibility = ViewStates.Visible;
                photoImageView.SetImageBitmap(Bitmap);
            }
            else
            {
                photoImageView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Must run after OnCreateDialog, because it reads _view. The key is stored before the map
        /// and photo fetches start, since both read _googleApiKey.
        /// </summary>
        public void SetPlace(Place place, string googleApiKey)
        {
            _place = place;
            _googleApiKey = googleApiKey;

            var titleTextView = _view.FindViewById<TextView>(Resource.Id.place_name_text_view);

            if (titleTextView != null)
            {
                titleTextView.Text = TextSource.GetText("Label_item_ConfirmSelectLocation");
            }

            // IMAGEVIEW for Place
            var photoImageView = _view.FindViewById<ImageView>(Resource.Id.fragment_place_photo_imageview);

            // Fetch map, it will be displayed automatically on callback
            FetchPlaceMapAsync();

            // Fetch place photos (if exists)
            FetchPlacePhoto(photoImageView);
        }
    }
}
