/*
 * Shows an anomaly's detail items in a recycler view and reacts to three messages. A request for
 * list options loads them into the view model and opens an options dialog. A list selection closes
 * that dialog and refreshes the context options. A scanned barcode is appended to the scan-number
 * field inside whichever recycler item has focus.
 */
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross;
using JalvaNex.Plugins.Notification;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.Droid.Views.Configuration;
using PelviDor.Mobile.Application.Droid.Controls.Adapters;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.FLHostFragmentsContainer, addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.AnomalyView")]
    public class AnomalyView : PelviDorHostedFragmentView<AnomalyViewModel>
    {
        #region Constructor/Attributes
        /// <summary>
        /// Set in OnCreateView; if the layout has no such list it stays null, and every scan is
        /// then ignored.
        /// </summary>
        MvxRecyclerView _recyclerView;

        /// <summary>
        /// Resolved from the MvvmCross IoC container on first access, then kept for later reads.
        /// </summary>
        INotificationService _notificationManager;
        protected INotificationService NotificationManager =>
            _notificationManager ?? (_notificationManager =
                Mvx.IoCProvider.Resolve<INotificationService>());

        /// <summary>
        /// Holds the latest options dialog so the selection handler can dismiss it; null until the
        /// first request.
        /// </summary>
        DetailItemListOptionsFragment _detailItemListOptionsFragment;
        #endregion

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            _recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.RVDeliveryList);
            if (_recyclerView != null)
            {
                // The fields are shown each as the card of its kind.
                _recyclerView.Adapter = new DetailItemsRecyclerViewAdapter(BindingContext as IMvxAndroidBindingContext);
            }
            return view;
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            #region DetailItemList
            SubscribeEvent<NotificationShowDetailItemListOptions>(OnNotificationShowDetailItemListOptions);
            SubscribeEvent<NotificationDetailItemListSelectedMessage>(OnDetailItemListSelected);
            SubscribeEvent<NotificationDetailItemBarcodeReceivedMessage>(OnDetailItemBarcodeReceived);
            #endregion
        }

        #region DetailItemList
        private Task OnNotificationShowDetailItemListOptions(NotificationShowDetailItemListOptions msg)
        {
            // The options are loaded into the view model before the dialog is built, and the
            // dialog gets that same view model.
            TypedViewModel.LoadDetailItemnListOptions(msg.DetailItemList);

            _detailItemListOptionsFragment = new DetailItemListOptionsFragment(Context)
            {
                ViewModel = TypedViewModel
            };
            // Each request makes a new dialog and overwrites the field, so a selection dismisses
            // only the newest one.
            _detailItemListOptionsFragment.Show(ChildFragmentManager, "DetailItemListOptions");

            return Task.FromResult(true);
        }

        private Task OnDetailItemBarcodeReceived(NotificationDetailItemBarcodeReceivedMessage msg)
        {
            if (_recyclerView == null) return Task.FromResult(true);

            // The barcode goes to the focused item, not to a fixed row; with nothing focused, or
            // no scan field in the focused view, the scan is dropped.
            var focusedView = _recyclerView.FindFocus();
            if (focusedView == null) return Task.FromResult(true);

            var scanNumberEditText = focusedView.FindViewById<EditText>(Resource.Id.ETScanNumber);
            if (scanNumberEditText != null)
                scanNumberEditText.Text += msg.Barcode;

            return Task.FromResult(true);
        }

        private Task OnDetailItemListSelected(NotificationDetailItemListSelectedMessage msg)
        {
            // Null-conditional because a selection can arrive before any options dialog was
            // opened.
            _detailItemListOptionsFragment?.Dismiss();
            TypedViewModel.RefreshContextOptions();
            return Task.FromResult(true);
        }
        #endregion
    }
}
