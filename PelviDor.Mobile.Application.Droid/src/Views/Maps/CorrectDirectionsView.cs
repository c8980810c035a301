/*
 * Hosts the map and a place-autocomplete search box for CorrectDirectionsViewModel. OnCreateView
 * builds the layout, gives the view pager an adapter on the child fragment manager, starts the map
 * view and configures the autocomplete fragment; later lifecycle callbacks are forwarded to the
 * map view. Place selection, errors, connection failures and activity results are handed to the
 * base class's Execute methods and LogError, and a map-points-clear message can blank the search
 * text.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common.Apis;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Google.Places;
using Java.Interop;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Controls.Views.SolveDirectionFragmentViewPager;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Maps;

using MvvmCross.Platforms.Android.Presenters.Attributes;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using Android.Runtime;
using MvvmCross.Platforms.Android.Binding.BindingContext;


namespace PelviDor.Mobile.Application.Droid.Views.Maps
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.content_frame, true)]
    [Register("pelvidor.mobile.application.droid.views.maps.CorrectDirectionsView")]
    public class CorrectDirectionsView : BaseDirectionsView<CorrectDirectionsViewModel>, IPlaceSelectionListener, GoogleApiClient.IOnConnectionFailedListener
    {
        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            SubscribeEvent<NotificationMapPointsClearMessage>(OnMapPointsClearAsync);
            SubscribeEvent<NotificationSolveAddressPickPlaceMessage>(OnPickPlaceAsync);
        }

        /// <summary>
        /// Only the search box is touched here; the returned task is already complete because
        /// nothing is awaited.
        /// </summary>
        private Task OnMapPointsClearAsync(NotificationMapPointsClearMessage msg)
        {
            if (msg.ClearSearchText)
            {
                _placeAutocompleteFragment?.SetText("");
            }
            return Task.FromResult(true);
        }

        public override void OnResume()
        {
            base.OnResume();
            _mapView?.OnResume();
        }
                
        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            _mapView.OnLowMemory();
        }

        public override void OnPause()
        {
            base.OnPause();
            _mapView?.OnPause();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _mapView?.OnDestroy();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            _mapView?.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Gives the pager a state adapter built on ChildFragmentManager, so the pages live as
        /// child fragments of this view and share its binding context; nothing happens when the
        /// layout has no pager with that id.
        /// </summary>
        protected void SolveDirectionsSetChildFragmentManagerInViewPagerAdapter(
            View fragmentView,
            int viewPagerId,
            int viewPagerItemId
            )
        {
            var viewPager = fragmentView.FindViewById<SolveDirectionFragmentViewPager>(viewPagerId);
            if (viewPager != null)
            {
                viewPager.Adapter = new SolveDirectionFragmentViewPagerStateAdapter(
                    ChildFragmentManager,
                    viewPagerItemId,
                    BindingContext as IMvxAndroidBindingContext);
            }
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Places has to be initialized before the autocomplete fragment is used; the check
            // skips initialization on later view creations in the same process.
            if (!PlacesApi.IsInitialized)
            {
                PlacesApi.Initialize(Context, "YOUR_PLACES_API_KEY");
            }

            // A view kept from an earlier creation is detached from its old parent before a new
            // view replaces it in _view.
            if (_view != null)
            {
                var parent = _view.Parent as ViewGroup;
                parent?.RemoveView(_view);
            }
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            SolveDirectionsSetChildFragmentManagerInViewPagerAdapter(
                _view, 
                Resource.Id.tab_view_pager,
                Resource.Layout.resolve_directions_inner_page);

            _mapView = _view.FindViewById<BindableMapView>(Resource.Id.maps_view_container);
            // The map view has to receive OnCreate with the saved state before the OnResume,
            // OnPause and other lifecycle calls this class forwards to it.
            _mapView?.OnCreate(savedInstanceState);
            _placeAutocompleteFragment = (AutocompleteSupportFragment)
                ChildFragmentManager.FindFragmentById(Resource.Id.resolve_directions_place);
            if (_placeAutocompleteFragment != null)
            {
                // The selected Place carries only the fields requested here; any other field, such
                // as phone number or rating, is not returned.
                List<Place.Field> placeFields = new List<Place.Field>();
                placeFields.Add(Place.Field.Id);
                placeFields.Add(Place.Field.Name);
                placeFields.Add(Place.Field.LatLng);
                placeFields.Add(Place.Field.Address);
                placeFields.Add(Place.Field.AddressComponents);

                _placeAutocompleteFragment.SetPlaceFields(placeFields);
                _placeAutocompleteFragment.SetHint(TextSource.GetText("Label_Item_SolveDirectionHint"));
                _placeAutocompleteFragment.SetOnPlaceSelectedListener(this);
            }

            return _view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Activity.IsDestroyed exists from API level 17, hence the version check;
            // CommitAllowingStateLoss lets the removal go through even after the activity has
            // saved its state.
            if (_placeAutocompleteFragment != null && (int)Build.VERSION.SdkInt >= 17 && !Activity.IsDestroyed)
            {
                ChildFragmentManager.BeginTransaction().Remove(_placeAutocompleteFragment).CommitAllowingStateLoss();
            }
        }

        public void OnError(Statuses status)
        {
            LogError(status);

        }

        public void OnPlaceSelected(Google.Places.Place p0)
        {
            ExecuteOnPlaceSelected(p0);
        }

        public void OnConnectionFailed(Android.Gms.Common.ConnectionResult result)
        {
            ExecuteOnConnectionFailed(result);
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // Every activity result, whatever its request code, goes to
            // ExecuteOnActivityResultReceived.
            ExecuteOnActivityResultReceived(requestCode, resultCode, data);
        }
    }
}
