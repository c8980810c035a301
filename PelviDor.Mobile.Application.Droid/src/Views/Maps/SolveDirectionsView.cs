/*
 * Hosts the map and a place-autocomplete box for SolveDirectionsViewModel. OnCreateView
 * initializes Places if needed, builds the layout, gives the view pager a child-fragment adapter,
 * starts the map view and sets which place fields the autocomplete returns. Lifecycle callbacks
 * are forwarded to the map view. A map-points-clear message wipes the map and, when asked, the
 * search text. Place selections, errors, connection failures and activity results go to the base
 * class's handlers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Gms.Common.Apis;
using Android.Locations;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Google.Places;
using Java.Interop;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Controls.Views.SolveDirectionFragmentViewPager;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Maps;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;


namespace PelviDor.Mobile.Application.Droid.Views.Maps
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.content_frame, true)]
    [Register("pelvidor.mobile.application.droid.views.maps.ResolveDirectionsView")]
    public class SolveDirectionsView : BaseDirectionsView<SolveDirectionsViewModel>, IPlaceSelectionListener, GoogleApiClient.IOnConnectionFailedListener
    {
        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            SubscribeEvent<NotificationMapPointsClearMessage>(OnMapPointsClearAsync);
            SubscribeEvent<NotificationSolveAddressPickPlaceMessage>(OnPickPlaceAsync);
        }

        private Task OnMapPointsClearAsync(NotificationMapPointsClearMessage msg)
        {
            // The map is cleared on every such message; the search text is cleared only when
            // ClearSearchText is set.
            _mapView?.CleanMap();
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

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Initialization happens once per process; later view creations skip it.
            if (!PlacesApi.IsInitialized)
            {
                PlacesApi.Initialize(Context, "YOUR_PLACES_API_KEY");
            }
            
            // A view left from an earlier creation is removed from its old parent before a fresh
            // one is created and stored in _view.
            if (_view != null)
            {
                var parent = _view.Parent as ViewGroup;
                parent?.RemoveView(_view);
            }
            _view = base.OnCreateView(inflater, container, savedInstanceState);
            SetViewPagerAdapter(_view, 
                Resource.Id.tab_view_pager,
                Resource.Layout.resolve_directions_inner_page
                );
            _mapView = _view.FindViewById<BindableMapView>(Resource.Id.maps_view_container);
            // OnCreate with the saved state must reach the map view before the lifecycle calls
            // forwarded by this class.
            _mapView?.OnCreate(savedInstanceState);
            
            _placeAutocompleteFragment = (AutocompleteSupportFragment)ChildFragmentManager.FindFragmentById(Resource.Id.resolve_directions_place);
            if (_placeAutocompleteFragment != null)
            {
                // Only these five fields are filled in the Place passed to OnPlaceSelected; other
                // fields come back empty.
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

        /// <summary>
        /// Uses ChildFragmentManager so the pager's pages are child fragments of this view, sharing
        /// its binding context; a layout without the pager id is left untouched.
        /// </summary>
        protected void SetViewPagerAdapter(View fragmentView, int viewPagerId, int viewPagerItemId)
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

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // IsDestroyed is available only from API level 17; the removal is committed allowing
            // state loss, so it still succeeds after the state has been saved.
            if (_placeAutocompleteFragment != null && (int)Build.VERSION.SdkInt >= 17 && !Activity.IsDestroyed)
            {
                ChildFragmentManager.BeginTransaction().Remove(_placeAutocompleteFragment).CommitAllowingStateLoss();
            }
        }

        public void OnError(Statuses status)
        {
            // Autocomplete errors are passed to LogError with their status.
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
            // Every result, whatever its request code, goes to ExecuteOnActivityResultReceived.
            ExecuteOnActivityResultReceived(requestCode, resultCode, data);
        }
    }
}
