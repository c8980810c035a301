/*
 * Shows a dialog for choosing operation types over the operations-history screen, and hosts that
 * screen. When OperationsHistoryView receives
 * NotificationShowOperationsHistorySelectOperationsMessage, it creates the dialog fragment and
 * hands it its own view model, so both share one OperationsHistoryViewModel. The dialog's confirm
 * and cancel buttons run that view model's commands and then dismiss. The host view also sets up
 * the tabbed pager, routes back presses to the view model's BackCommand, and forwards barcode
 * strings to the view model.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls;
using JalvaNex.Plugins.Barcode.Messages;
using PelviDor.Mobile.Application.Core.Messages;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.Droid.Views.OperationsHistory
{
    /// <summary>
    /// The caller must set ViewModel before showing this fragment. OnClick casts it to
    /// OperationsHistoryViewModel, so any other view model type throws InvalidCastException.
    /// </summary>
    [Activity(
        Icon = "@drawable/icon",
        ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation,
        WindowSoftInputMode = global::Android.Views.SoftInput.AdjustResize | global::Android.Views.SoftInput.StateVisible)]
    public class OperationsHistorySelectOperationsFragment : MvxDialogFragment, View.IOnClickListener
    {
        /// <summary>
        /// Context for the AlertDialog builder. It stays null when the fragment is built through
        /// the parameterless constructor.
        /// </summary>
        readonly Context _context;

        public OperationsHistorySelectOperationsFragment(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Android recreates fragments through a public parameterless constructor. In that case
        /// _context is null and OnCreateDialog falls back to the attached Activity.
        /// </summary>
        public OperationsHistorySelectOperationsFragment()
        {
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // The binding context must exist before BindingInflate, so that the layout's bindings
            // attach to ViewModel.
            this.EnsureBindingContextIsSet();
            // Inflated with a null parent because the view goes into the AlertDialog rather than
            // into a container.
            var view = this.BindingInflate(Resource.Layout.OperationsHistorySelectOperationsFragment, null);



            var alertDialog = new AlertDialog.Builder(_context ?? Activity);
            alertDialog.SetView(view);

            var buttonConfirm = view.FindViewById<Button>(Resource.Id.ButtonOperationsHistorySelectOperationsConfirm);
            // Each handler is registered only if its button exists in the layout. A layout without
            // them still yields a dialog, just one with no working buttons.
            if(buttonConfirm != null) buttonConfirm.SetOnClickListener(this);
            var buttonCancel = view.FindViewById<Button>(Resource.Id.ButtonOperationsHistorySelectOperationsCancel);
            if (buttonCancel != null) buttonCancel.SetOnClickListener(this);


            view.FindViewById<SelectableRecyclerView>(Resource.Id.RecyclerItemContainer);

            return alertDialog.Create();
        }

        /// <summary>
        /// Only the cancel button is matched explicitly. Any other view, or a null view (whose Id
        /// comparison is false), takes the confirm path.
        /// </summary>
        public void OnClick(View v)
        {
            if (v?.Id == Resource.Id.ButtonOperationsHistorySelectOperationsCancel)
            {
                ((OperationsHistoryViewModel)ViewModel).CancelSelectOperationsTypesCommand.Execute(null);
                // Dismissal follows the command in both branches, so the dialog closes even if the
                // command itself opens nothing.
                Dismiss();
            }
            else
            {
                ((OperationsHistoryViewModel)ViewModel).ConfirmSelectOperationsTypesCommand.Execute(null);
                Dismiss();
            }

           
            
        }
    }
    
    /// <summary>
    /// Shown in HostViewModel's content_frame and added to the back stack; popping it pops
    /// inclusively.
    /// </summary>
    [MvxFragmentPresentationAttribute(typeof(HostViewModel), Resource.Id.content_frame, addToBackStack: true,
        popBackStackImmediateFlag: MvxPopBackStack.Inclusive)]

    [Register("pelvidor.mobile.application.droid.views.OperationsHistoryView")]
    public class OperationsHistoryView : PelviDorHostedFragmentView<OperationsHistoryViewModel>
    {
        public override bool AnimateToolbar => true;

        public override bool AlwaysReplaceFragment => true;

        /// <summary>
        /// Holds the most recently shown dialog. Each show message replaces it with a new instance.
        /// </summary>
        private OperationsHistorySelectOperationsFragment _operationsHistorySelectOperationsFragment;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // The tab pager uses the child fragment manager, so its pages belong to this fragment
            // rather than the activity.
            SetChildFragmentManagerInViewPagerAdapter(view, Resource.Id.ViewPagerOperationsHistory, Resource.Layout.OperationsHistoryTabsView);

            // Activity can be null if the fragment is detached. In that case the app bar is simply
            // not expanded.
            var appBarLayout = Activity?.FindViewById<global::Android.Support.Design.Widget.AppBarLayout>(Resource.Id.TabbarLayout);
            appBarLayout?.SetExpanded(true);

            return view;
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            // Cancel notifications are handled only when sent for the OperationsHistory
            // presentation context.
            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, PresentationContainer.OperationsHistory.Context);
            SubscribeEvent<NotificationShowOperationsHistorySelectOperationsMessage>(OnNotificationShowOperationsHistorySelectOperationsMessage);
        }

        /// <summary>
        /// With a view model present, the back press is always consumed (returns true), even when
        /// BackCommand cannot execute. Only without a view model is the default back handling used.
        /// </summary>
        protected override bool OnBackPressed()
        {
            if (TypedViewModel == null)
            {
                return base.OnBackPressed();
            }

            if (TypedViewModel.BackCommand.CanExecute(null))
            {
                TypedViewModel.BackCommand.Execute(null);
            }
            return true;
        }

        private Task OnNotificationShowOperationsHistorySelectOperationsMessage(NotificationShowOperationsHistorySelectOperationsMessage msg)
        {
            // A fresh dialog is built for every message, using this fragment's Context.
            _operationsHistorySelectOperationsFragment = new OperationsHistorySelectOperationsFragment(this.Context);

            // Must be set before Show, because the dialog's OnCreateDialog binds against this view
            // model.
            _operationsHistorySelectOperationsFragment.ViewModel = TypedViewModel;
            _operationsHistorySelectOperationsFragment.Show(ChildFragmentManager, "SelectOperations");

            // Completes at once; the dialog's outcome arrives later through the view model
            // commands.
            return Task.FromResult<bool>(true);
        }

        /// <summary>
        /// Exported to Java under this name so UI tests can inject a scan value without a scanner.
        /// </summary>
        [Java.Interop.Export("UITestBackdoorScan")]
        public void UITestBackdoorScan(string value)
        {
            BarcodeRead(value);
        }

        public void BarcodeRead(string barcode)
        {
            // Scans are passed on only when the view model is a PelviDorViewModel; otherwise they
            // are dropped. The result call is not awaited.
            if (this.ViewModel is PelviDorViewModel pelviDorViewModel)
            {
                // Wraps the raw string in a ScanResult message, with this view as the sender,
                // matching the shape the view model's barcode handler takes.
                NotificationScannerReadResultMessage notificationScannerReadResultMessage = new NotificationScannerReadResultMessage(this, new global::JalvaNex.Plugins.Barcode.Common.ScanResult(barcode));
                pelviDorViewModel.OnBarcodeResultAsync(notificationScannerReadResultMessage);
            }
        }
      
    }
}
