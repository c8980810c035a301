/*
 * Shows a search dialog for filtering map services, along with the map screen that opens it.
 * MapsView forwards lifecycle calls to its map view. On a NotificationShowMapsSearchMessage it
 * creates a MapsSearchFragment that shares its MapsViewModel, and the dialog's buttons and editor
 * actions run that view model's FilterServicesCommand or ShowAllServicesCommand. A
 * NotificationShowMapPointDirections message is turned into a geo: intent, so an external map app
 * shows the point.
 */
using System.Globalization;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AppCompat = Android.Support.V7.App;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Maps;

using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.Droid.Views.Maps
{

    
    [Activity(
        Icon = "@drawable/icon",
        WindowSoftInputMode = SoftInput.StateVisible |
                              SoftInput.AdjustResize,
        ConfigurationChanges = ConfigChanges.Orientation)]
    public class MapsSearchFragment 
        : MvxDialogFragment
        , View.IOnClickListener
        , TextView.IOnEditorActionListener
    {
        /// <summary>
        /// Context for the AlertDialog builder; only the one-argument constructor sets it, so a
        /// fragment built without it produces no dialog and OnCreateDialog returns null.
        /// </summary>
        private readonly Context _context;

        public MapsSearchFragment()
        {
            
        }
        
        public MapsSearchFragment(Context context)
        {
            _context = context;
        }
        
        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // The binding context must exist before BindingInflate binds the inflated layout to
            // ViewModel.
            this.EnsureBindingContextIsSet();
            if (_context != null)
            {
                var view = this.BindingInflate(Resource.Layout.dialog_maps_filter_services, null);

                var alertDialogBuilder = new AppCompat.AlertDialog.Builder(_context);
                alertDialogBuilder.SetView(view);
                // Both text fields route their editor action, such as the keyboard's enter key, to
                // OnEditorAction, which applies the filter and closes the dialog.
                var searchName = view.FindViewById<EditText>(Resource.Id.dialog_Maps_Search_Filter_LabelAddress);
                if (searchName != null)
                {
                    searchName.SetOnEditorActionListener(this);
                }
                var searchType = view.FindViewById<EditText>(Resource.Id.dialog_Maps_Search_Filter_LabelType);
                if (searchType != null)
                {
                    searchType.SetOnEditorActionListener(this);
                }
                var _ = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
                // The Filter button runs FilterServicesCommand through ClickNegativeButton, and
                // the All button runs ShowAllServicesCommand through ClickPositiveButton; both
                // casts assume ViewModel is a MapsViewModel.
                alertDialogBuilder?.SetPositiveButton(
                    ((MapsViewModel)ViewModel).TextSource.GetText("Label_Button_Common_Filter"),
                    (sender, e) => { ClickNegativeButton(); });
                alertDialogBuilder?.SetNegativeButton(
                    ((MapsViewModel) ViewModel).TextSource.GetText("Label_Button_Common_All"),
                    (sender, e) => { ClickPositiveButton(); });

                return alertDialogBuilder.Create();
            }

            return null;
        }
        
        public void ClickPositiveButton()
        {
            ((MapsViewModel) ViewModel).ShowAllServicesCommand.Execute(null);
        }
        
        public void ClickNegativeButton()
        {
            ((MapsViewModel) ViewModel).FilterServicesCommand.Execute(null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (Dialog != null)
            {
                // Keeps the soft keyboard shown while the dialog is displayed, so the user can
                // type in the search fields straight away.
                Dialog.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
            }
           
        }

        public void OnClick(View v)
        {
            // Only the reset button shows all services; any other view, or the null passed from
            // OnEditorAction, applies the filter, and the dialog is dismissed in both cases.
            if (v != null && v.Id == Resource.Id.dialog_Maps_Search_Filter_ButtonReset)
            {
                ((MapsViewModel) ViewModel).ShowAllServicesCommand.Execute(null);
            }
            else
            {
                ((MapsViewModel) ViewModel).FilterServicesCommand.Execute(null);
            }
            
            Dismiss();
        }
        
        public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
        {
            // Every editor action, whatever its id, applies the filter and closes the dialog;
            // returning true marks the action as handled.
            OnClick(null);
            return true;
        }
    }
    
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.content_frame, true)]
    [Register("pelvidor.mobile.application.droid.views.maps.MapsView")]
    public class MapsView : PelviDor.Mobile.Application.Droid.Views.Base.PelviDorHostedFragmentView<MapsViewModel>
    {
        /// <summary>
        /// Map view from the layout; it is created in OnCreateView and then receives each forwarded
        /// lifecycle call.
        /// </summary>
        private BindableMapView _mapView;
        private MapsSearchFragment _mapsSearchFragment;
        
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
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            SetChildFragmentManagerInViewPagerAdapter(
                view, 
                Resource.Id.tab_view_pager, 
                Resource.Layout.alvivo_mobile_application_droid_views_maps_mapsview_mapinnerpage);
            _mapView = view.FindViewById<BindableMapView>(Resource.Id.maps_view_container);
            _mapView?.OnCreate(savedInstanceState);

            return view;
        }
        
        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            SubscribeEvent<NotificationShowMapPointDirections>(OnShowMapPointDirections);
            SubscribeEvent<NotificationShowMapsSearchMessage>(OnShowServicesSearchAsync);
        }

        private Task OnShowMapPointDirections(NotificationShowMapPointDirections obj)
        {
            // Invariant culture keeps '.' as the decimal mark, so the comma between latitude and
            // longitude stays unambiguous: for 38.7, -9.1 and Number "12 A", the URI becomes
            // geo:38.7,-9.1?q=38.7,-9.1(12+A).
            var latitude = obj.Latitude.ToString(CultureInfo.InvariantCulture);
            var longitude = obj.Longitude.ToString(CultureInfo.InvariantCulture);

            var coordinates = latitude + "," + longitude;

            var uri = Android.Net.Uri.Parse("geo:" + coordinates + "?q=" + coordinates + "(" + obj.Number.Replace(' ', '+') + ")");
            var intent = new Intent(Intent.ActionView, uri);
            // When no installed app handles geo: URIs, StartActivity throws
            // ActivityNotFoundException, which is logged instead of crashing the view.
            try
            {
                StartActivity(intent);
            }
            catch (ActivityNotFoundException ex)
            {
                PelviDor.Mobile.Libraries.Logging.LoggingManager.Instance.ErrorAsync(ex);
            }

            return Task.FromResult(true);
        }

        private Task OnShowServicesSearchAsync(NotificationShowMapsSearchMessage obj)
        {
            // A new dialog is built on each message, using the activity as its context and this
            // view's view model, and it is shown under the tag Filter.
            _mapsSearchFragment = new MapsSearchFragment(this.Activity);
            _mapsSearchFragment.ViewModel = TypedViewModel;
            _mapsSearchFragment.Show(this.Activity.SupportFragmentManager, "Filter");

            return Task.FromResult(true);
        }
    }
}
