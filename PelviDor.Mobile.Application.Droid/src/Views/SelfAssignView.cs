/*
 * Hosts the self-assignment screen as a fragment with a pager of external-condition pages. Each
 * time the fragment resumes, the pager's bottom padding is set from the app bar's collapsible
 * range, and on API 21 and later the toolbar height is taken off. Back presses, cancel
 * notifications and franchise questions from the view model go through the shared fragment base. A
 * franchise question becomes a selection dialog, and the pick is returned as a typed result.
 * Scanned or test-injected barcodes are wrapped as scanner notifications and passed to the view
 * model's barcode handler.
 */
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using PelviDor.Mobile.Presentation.Logic.Views.Assign;
using Android.App;
using Java.Interop;
using PelviDor.Mobile.Application.ViewModels.Base;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Messages;
using Android;
using Android.Support.Design.Widget;
using System.Threading.Tasks;
using System.Linq;
using JalvaNex.Libraries.Droid.Support.V7.Views;
using PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), 2131230939, popBackStackOnInitialShow: true)]
    public class SelfAssignView : PelviDorHostedFragmentView<SelfAssignViewModel>
    {
        private View _view;

        /// <summary>
        /// True unless the view model's initial assignment type is OVER, OVER_ESP, RETURN or AIR.
        /// With no view model, each comparison is against null, so the result stays true.
        /// </summary>
        public override bool AnimateToolbar => TypedViewModel?.InitAssignmentType != ServiceAssignmentTypeEnum.OVER && TypedViewModel?.InitAssignmentType != ServiceAssignmentTypeEnum.OVER_ESP && TypedViewModel?.InitAssignmentType != ServiceAssignmentTypeEnum.RETURN && TypedViewModel?.InitAssignmentType != ServiceAssignmentTypeEnum.AIR;

        public override bool AlwaysReplaceFragment => true;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);
            // Passes the pager with id externalViewPager and the page_external_conditions layout
            // to the base helper.
            SetChildFragmentManagerInViewPagerAdapter(_view, Resource.Id.externalViewPager, Resource.Layout.page_external_conditions);

            var dependency = Activity?.FindViewById<AppBarLayout>(Resource.Id.appBarLayout);
            // Opens the shared app bar fully each time the view is created, if the Activity has
            // one.
            dependency?.SetExpanded(true);

            return _view;
        }

        public override void OnResume()
        {
            base.OnResume();
            var dependency = Activity?.FindViewById<AppBarLayout>(Resource.Id.appBarLayout);
            var viewPagerConditions = _view.FindViewById<FragmentViewPager>(Resource.Id.externalViewPager);
            var hostLayout = Activity?.FindViewById<DrawerLayout>(Resource.Id.hostLayout);

            // The padding is the total scroll range plus the bar's Top, which is zero when
            // expanded and negative as the bar collapses. A range of 200 px with Top at -50 gives
            // 150.
            var bottomPadding = calculateBottomPadding(dependency);
            var topPadding = hostLayout.PaddingBottom;
            // On API 21 and later the toolbar height is also subtracted, so 150 with a 56 px
            // toolbar gives a bottom padding of 94. Only the bottom padding changes; the other
            // three sides keep their current values.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                var toolbar = Activity?.FindViewById<Toolbar>(Resource.Id.toolbar);

                viewPagerConditions.SetPadding(viewPagerConditions.PaddingLeft, viewPagerConditions.PaddingTop, viewPagerConditions.PaddingRight, bottomPadding - toolbar.Height);
                // Requesting layout on the host drawer gets the new pager padding measured and
                // applied.
                hostLayout.RequestLayout();
                
            }
            else 
            {
                viewPagerConditions.SetPadding(viewPagerConditions.PaddingLeft, viewPagerConditions.PaddingTop, viewPagerConditions.PaddingRight, bottomPadding);
                hostLayout.RequestLayout();
            }

        }

        /// <summary>
        /// Expects a non-null app bar, since both properties are read directly.
        /// </summary>
        private int calculateBottomPadding(AppBarLayout dependency)
            => dependency.TotalScrollRange + dependency.Top;

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            // Cancel notifications are subscribed without a context token, while the franchise
            // question below is filtered by the assignment context.
            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync);

            var token = PresentationContainer.Assignment.Context;
            SubscribeEvent<NotificationAskFranchiseMessage, NotificationAskFranchiseResult>(OnAskFranchiseAsync, token);
        }

        private async Task<NotificationAskFranchiseResult> OnAskFranchiseAsync(NotificationAskFranchiseMessage message)
        {
            // The dialog lists the option keys, and the returned index is mapped back by position
            // into the same Options sequence. Both enumerations must therefore yield the same
            // order.
            int selectedIndex = await ShowSimpleSelectionDialogAsync(message.Question.Title, message.Question.Options.Select(o => o.Key).ToList());
            if (selectedIndex >= 0)
            {
                var selectedValue = message.Question.Options.ElementAt(selectedIndex).Value;
                return new NotificationAskFranchiseResult(selectedValue, message.Parameters);
            }

            // A negative index from the dialog yields UNKNOWN, still carrying the message's
            // original parameters.
            return new NotificationAskFranchiseResult(FranchiseAssignAnswerTypeEnum.UNKNOWN, message.Parameters);
        }

        protected override bool OnBackPressed()
        {
            // Navigation is left to the view model's BackCommand. The press is reported as handled
            // in every case, even when there is no view model to run the command.
            TypedViewModel?.BackCommand.Execute(null);

            return true;
        }

        /// <summary>
        /// Export publishes this method to Java under the given name, so UI tests can invoke it to
        /// inject a barcode as if it had been scanned.
        /// </summary>
        [Export("UITestBackdoorScan")]
        public void UITestBackdoorScan(string value)
        {
            BarcodeRead(value);
        }

        public void BarcodeRead(string barcode)
        {
            // With any view model other than a PelviDorViewModel, the barcode is ignored.
            if (ViewModel is PelviDorViewModel)
            {
                // The scanner source is fixed to the current scanner and the symbology to OTHER,
                // whatever the string contains.
                ScanResult result = new ScanResult(barcode, JalvaNex.Plugins.Barcode.Scanners.ScannerSourceEnum.CurrentScanner, SymbologyEnum.OTHER);
                // The view model's handler is started without awaiting, so this method returns
                // before the barcode is processed.
                NotificationScannerReadResultMessage notification = new NotificationScannerReadResultMessage(this, result);
                ((PelviDorViewModel)ViewModel).OnBarcodeResultAsync(notification);
            }
        }
    }
}
