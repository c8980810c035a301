/*
 * Drives the app through its views as a driver would, via the Phone helper: sign in, move between
 * screens, act on views, then check the view models or what the test server recorded.
 * SignatureTests covers a picking's signature (terms, satisfaction level, the finish operation
 * that carries the level) and G3 notifications pushed through Firebase delivery, with a
 * contract-terms row or a photo capture. ManualOrderTests drags services in the manual-order list
 * and checks the order after accept and after cancel. Server checks poll Phone.Server.Root under
 * Phone.Server.Lock while pumping the main looper, so queued UI and sync work can run between
 * reads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls;
using MvvmCross;
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems;
using PelviDor.Mobile.Application.Core.ViewModels.G3Notifications;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;
using Xunit;

namespace Droid.Tests
{
    /// <summary>
    /// The signature screens a person reaches through their views: a picking's terms and
    /// satisfaction, a G3 notification's terms row.
    /// </summary>
    public class SignatureTests
    {
        [Fact]
        public async Task APickingsSignatureOpensItsTermsAndTheSatisfactionChosenReachesTheServer()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn();

            // Picking 02, from the pickings' page: its details, Continuar, Continuar.
            Phone.OpenDetails("0010100000002", 1);

            // The signature screen first says the picking has no point corners: the driver closes that message.
            var signature = Phone.ToSignature(s => s.SignatureTypes?.Any(t => t.SignatureType is SigningSignatureType) == true);

            // On the signature page, the terms button opens the acceptance terms, a page a language
            // with its text; back returns.
            Page(signature).OfType<Button>().First(b => b.Text == "Condiciones").PerformClick();
            // Waiting until the terms list is non-empty matters: Assert.All passes on an empty
            // collection, so without it the check below would prove nothing.
            var terms = Phone.WaitFor<AcceptanceTermsViewModel>(t => t.AcceptanceTerms.Any());
            // The page's language is the failure message, so a failing run names the page whose
            // text is blank.
            Assert.All(terms.AcceptanceTerms, page => Assert.False(string.IsNullOrWhiteSpace(page.Terms), page.Language));
            ActivityThread.Current.Back();

            // Firmar opens the capture; Satisfacción lists the levels, and "Good" closes the list.
            Page(Phone.WaitFor<SignatureViewModel>()).OfType<Button>().First(b => b.Text == "Firmar").PerformClick();
            var capture = Phone.WaitFor<SignatureCaptureViewModel>();
            Phone.View<Button>(View.NoId, b => b.Text == "Satisfacción").PerformClick();
            var levels = (ListView)Phone.WaitForDialog().ContentView.FindViewById(Resource.Id.LeagueSelector);
            // The dialog's list must show exactly as many rows as the capture view model has
            // satisfaction levels.
            Assert.Equal(capture.SatisfactionLevels.Count, levels.Count);
            // Clicks position 1 with id 1; the assert below ties that position to
            // ServiceSatisfactionEnum.Good.
            levels.PerformItemClick(levels.GetChildAt(1), 1, 1);
            Assert.Equal(ServiceSatisfactionEnum.Good, capture.Satisfaction);

            // The driver signs, says who signed and accepts: the picking reaches the server with the satisfaction.
            Phone.View<SignaturePad.SignaturePadView>(Resource.Id.signature_pad).AddStroke(Enumerable.Range(0, 20).Select(i => new System.Drawing.PointF(20 + i * 10, 100 + i % 5 * 10)).ToArray());
            // Continuar runs only after the stroke is on the pad, so the capture has a signature
            // to keep.
            Phone.Menu("Continuar");
            // Page turns the pager back to the signing type; its first EditText takes the signer's
            // name and the second an identity number.
            var edits = Page(Phone.WaitFor<SignatureViewModel>()).OfType<EditText>().ToList();
            edits[0].Text = "Ana Perez";
            edits[1].Text = "12345678Z";
            Phone.Menu("Aceptar");
            Phone.WaitFor<MainServicesViewModel>();
            JsonNode sent = null;
            // Up to 600 rounds of 100 ms, about a minute; RunPending lets work posted to the main
            // looper, such as the sync, move on between reads.
            for (var waited = 0; waited < 600 && sent == null; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
                // The test server changes Root while the test reads it, so reads hold the same
                // lock.
                lock (Phone.Server.Lock)
                {
                    // The operation type is matched exactly as the server stores it; Parameters is
                    // a JSON string, parsed again to reach serviceNumber.
                    sent = (Phone.Server.Root["Operations"] as JsonArray)?.Where(o => (string)o["OperationType"] == "FinishSeviceAndAffectedVolumes")
                        .Select(o => JsonNode.Parse((string)o["Parameters"])).FirstOrDefault(p => (string)p["serviceNumber"] == "0010100000002");
                }
            }
            // If no operation arrived, sent is still null and the indexer throws, failing the
            // test; otherwise the level sent for Good must be 1.
            Assert.Equal(1, (int)sent["serviceSatisfaction"]);

            Phone.LogOff();
        }

        [Fact]
        public async Task AG3NotificationsContractTermsRowOpensTheTerms()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();

            // Deliver hands the app a message as if it came from Firebase; notif_content describes
            // the capture: its id, title, type and controls, here a ContractTerms control that
            // becomes a row.
            Firebase.Messaging.FirebaseMessaging.Deliver(new Firebase.Messaging.RemoteMessage(new Dictionary<string, string>
            {
                ["IsG3Notification"] = "true",
                ["notif_content"] = "{\"captureID\":\"3e1c0a52-7a4b-4c11-9d0e-5f6a7b8c9d0e\",\"screentitle\":\"Firma del cliente\",\"capturetype\":\"signature\",\"controls\":["
                    + "{\"Type\":\"ContractTerms\",\"Text\":\"Condiciones del contrato\"},{\"Type\":\"SignaturePad\",\"Parameter\":\"firma\"}]}",
            }));
            Phone.WaitFor<G3NotificationsViewModel>();
            // The row is found by the type of its bound item, not by its text.
            Phone.Row<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.Recycler, item => item is NotificationDetailItemContractTerms).PerformClick();
            Phone.WaitFor<AcceptanceTermsViewModel>();

            // Back to the notification, which the driver leaves once asked.
            ActivityThread.Current.Back();
            Phone.WaitFor<G3NotificationsViewModel>();
            // The second back leaves the notification, which asks for confirmation; the positive
            // button confirms.
            ActivityThread.Current.Back();
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        [Fact]
        public async Task AG3PhotoCaptureShowsNoErrorOnceThePhotoIsTaken()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();

            Firebase.Messaging.FirebaseMessaging.Deliver(new Firebase.Messaging.RemoteMessage(new Dictionary<string, string>
            {
                ["IsG3Notification"] = "true",
                ["notif_content"] = "{\"captureID\":\"6f1c2b3a-1d2e-4f50-8a9b-0c1d2e3f4a5b\",\"screentitle\":\"Foto del paquete\",\"capturetype\":\"image\",\"controls\":["
                    + "{\"Type\":\"CaptureImage\",\"Parameter\":\"foto\"}]}",
            }));
            // The error line is located while it is shown, before any photo, so the later check is
            // on this same view object.
            var g3 = Phone.WaitFor<G3NotificationsViewModel>(g => g.HasPhotoCapture);
            var error = Phone.View<TextView>(View.NoId, t => t.Text == g3.PhotoErrorMessage && t.IsShown);

            // The photo taken, its error line is gone.
            Phone.View<Button>(View.NoId, b => b.Text == "Foto").PerformClick();
            Phone.TakePhoto();
            Phone.WaitFor<G3NotificationsViewModel>(g => !g.CaptureImageIsEmpty);
            // The same view, once the view model holds an image, is no longer shown.
            Assert.False(error.IsShown);

            // The driver leaves the notification once asked.
            ActivityThread.Current.Back();
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        [Fact]
        public async Task AG3PhotoAcceptedReachesTheServerAsAPhoto()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();

            Firebase.Messaging.FirebaseMessaging.Deliver(new Firebase.Messaging.RemoteMessage(new Dictionary<string, string>
            {
                ["IsG3Notification"] = "true",
                ["notif_content"] = "{\"captureID\":\"7a2d3c4b-2e3f-4a60-9b0c-1d2e3f4a5b6c\",\"screentitle\":\"Foto del paquete\",\"capturetype\":\"image\",\"controls\":["
                    + "{\"Type\":\"CaptureImage\",\"Parameter\":\"foto\"}]}",
            }));
            Phone.WaitFor<G3NotificationsViewModel>(g => g.HasPhotoCapture);
            Phone.View<Button>(View.NoId, b => b.Text == "Foto").PerformClick();
            Phone.TakePhoto();
            Phone.WaitFor<G3NotificationsViewModel>(g => !g.CaptureImageIsEmpty);
            Phone.Menu("Accept");
            Phone.WaitFor<MainServicesViewModel>();

            // The sync sends the photo with the photos' upload type (2), not as a signature.
            string type = null;
            for (var waited = 0; waited < 600 && type == null; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
                lock (Phone.Server.Lock)
                {
                    // The captureID sent in the notification is the file name the upload uses, so
                    // it identifies this photo among the server's files.
                    type = (string)(Phone.Server.Root["Files"] as JsonArray)?.FirstOrDefault(f => (string)f["FileName"] == "7a2d3c4b-2e3f-4a60-9b0c-1d2e3f4a5b6c")?["Type"];
                }
            }
            // If the loop ends with no file, type is null and this fails; "2" is the photo upload
            // type.
            Assert.Equal("2", type);
            Phone.LogOff();
        }

        /// <summary>
        /// The views of the signature type's page the pager shows (the page the driver swiped to,
        /// the complete signature: the pager turns to it).
        /// </summary>
        internal static IEnumerable<View> Page(SignatureViewModel signature)
        {
            var pager = Phone.View<SignatureViewPager>(Resource.Id.pager);
            // Finds the signing type's position among the signature types and turns the pager to
            // it with a smooth scroll.
            pager.SetCurrentItem(signature.SignatureTypes.IndexOf(signature.SignatureTypes.First(t => t.SignatureType is SigningSignatureType)), true);
            View page = null;
            // Waits up to 100 rounds of 100 ms for the current fragment's view; the assignment
            // inside the condition keeps the last value read.
            for (var waited = 0; waited < 100 && (page = (pager.CurrentPageObject as Android.Support.V4.App.Fragment)?.View) == null; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
            }
            // If no view appeared, Tree yields only null, and callers filtering with OfType then
            // find nothing.
            return Tree(page);
        }

        /// <summary>
        /// Depth-first, parent before its children, so the page's views come in layout order.
        /// </summary>
        private static IEnumerable<View> Tree(View view) =>
            new[] { view }.Concat((view as ViewGroup)?.ChildViews.SelectMany(Tree) ?? Enumerable.Empty<View>());
    }

    /// <summary>
    /// Tests of the main services list's manual order; drags go through the list's ItemTouchHelper
    /// and results are read from MainServicesViewModel.
    /// </summary>
    public class ManualOrderTests
    {
        [Fact]
        public async Task TwoServicesReorderedByDragKeepTheirOrderAfterAccept_AndThePickingsReorderKeepsTheDeliveries()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();
            // More than two services are needed so a drag of the first row has rows after it whose
            // order must stay unchanged.
            Phone.WaitFor<MainServicesViewModel>(m => Order(m).Count > 2);

            // The manual order, chosen among the orders; the driver drags the first row below the
            // second and accepts (on a new install, the services' first numbers).
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_ORDERSERVICES.ResourceKey));
            var orders = Phone.WaitForDialog();
            // The manual-order item is found by its translated label among the dialog's items.
            orders.ClickItem(System.Array.IndexOf(orders.Items, texts.GetText("Label_Dialog_Item_OrderManual")));
            var manual = texts.GetText(Constants.OPTIONBASE_MANUALORDERSERVICES.ResourceKey);
            var accept = texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey);
            // Page 0's order after its drag is what the final check expects to still hold.
            var expected = DragFirstBelowSecond(manual, accept, 0);

            // Then the pickings: the deliveries keep their manual order.
            DragFirstBelowSecond(manual, accept, 1);
            // After page 1 is reordered, page 0 must still show the same order and numbering; 30
            // is the wait's limit.
            Assert.Equal(expected, Numbered(Phone.WaitFor<MainServicesViewModel>(m => Order(m).Count == expected.Count && Numbered(m, 0).SequenceEqual(expected), 30), 0));

            Phone.LogOff();
        }

        /// <summary>
        /// Drags the first row of the given page below the second, accepts, and returns the
        /// expected ids: before [A, B, C, D] gives [B, A, C, D].
        /// </summary>
        private static List<string> DragFirstBelowSecond(string manual, string accept, int page)
        {
            Phone.MainPage(page);
            Phone.Menu(manual);
            // The list must hold at least two view holders before row 0 can move to 1.
            var list = Phone.View<DragSortSelectableRecyclerView>(Resource.Id.MainViewDragSortList, l => l.ViewHolders.Count > 1);
            var before = list.ViewHolders.Select(h => ((IServicePresentation)((MvvmCross.Droid.Support.V7.RecyclerView.IMvxRecyclerViewHolder)h).DataContext).Id).ToList();
            // The drag helper is attached to the list as an item decoration; Single requires
            // exactly one ItemTouchHelper among them.
            Enumerable.Range(0, list.ItemDecorationCount).Select(list.GetItemDecorationAt).OfType<Android.Support.V7.Widget.Helper.ItemTouchHelper>().Single().Move(0, 1);
            Phone.Menu(accept);
            // Swaps the first two ids and keeps the rest in place, matching Move(0, 1).
            var expected = new[] { before[1], before[0] }.Concat(before.Skip(2)).ToList();
            // The list shows it, and its services have their new numbers (the other list's too).
            Phone.WaitFor<MainServicesViewModel>(m => !m.Parent.IsInManualSortMode && Order(m, page).SequenceEqual(expected) && Numbered(m, page).SequenceEqual(expected), 30);
            return expected;
        }

        [Fact]
        public async Task ADragThenCancelShowsTheSavedOrderBuiltAgainOnTheUiThread()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();
            var main = Phone.WaitFor<MainServicesViewModel>(m => Order(m).Count > 2);
            // The order saved before the drag is what cancel must restore.
            var saved = Order(main);

            // The list built again reaches the views on the UI thread, one change at a time.
            var changes = 0;
            // Counted with Interlocked and read with Volatile because the handler may run on a
            // thread other than the test's.
            var offUiThread = 0;
            void Watch(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "GroupedServices")
                {
                    Interlocked.Increment(ref changes);
                    // MyLooper is the main looper only on the UI thread; any other thread counts
                    // as off it.
                    if (Android.OS.Looper.MyLooper() != Android.OS.Looper.MainLooper)
                    {
                        Interlocked.Increment(ref offUiThread);
                    }
                }
            }

            var services = main.ServiceTypes[0];
            // Subscribed before the drag so the rebuild caused by cancel is seen; finally removes
            // the handler even when the wait fails.
            services.PropertyChanged += Watch;
            try
            {
                // The driver drags the first row below the second, then cancels.
                Phone.Menu(texts.GetText(Constants.OPTIONBASE_MANUALORDERSERVICES.ResourceKey));
                var list = Phone.View<DragSortSelectableRecyclerView>(Resource.Id.MainViewDragSortList, l => l.ViewHolders.Count > 2);
                Enumerable.Range(0, list.ItemDecorationCount).Select(list.GetItemDecorationAt).OfType<Android.Support.V7.Widget.Helper.ItemTouchHelper>().Single().Move(0, 1);
                Phone.Menu(texts.GetText(Constants.OPTIONBASE_CANCEL.ResourceKey));
                // Group rows have no IServicePresentation, so their null ids are dropped and only
                // service ids remain, in shown order.
                List<string> Shown() => Phone.View<ServicesExpandableRecyclerView>(Resource.Id.servicesExpandableRecyclerView).ViewHolders
                    .OfType<MvvmCross.Droid.Support.V7.RecyclerView.IMvxRecyclerViewHolder>().Select(h => (h.DataContext as IServicePresentation)?.Id).Where(id => id != null).ToList();
                // Waits until sort mode is off, at least one GroupedServices change has arrived
                // and the shown ids equal the saved order.
                Phone.WaitFor<MainServicesViewModel>(m => !m.Parent.IsInManualSortMode && Volatile.Read(ref changes) > 0 && Shown().SequenceEqual(saved), 30);
            }
            finally
            {
                services.PropertyChanged -= Watch;
            }

            // Every GroupedServices change counted above must have come on the UI thread.
            Assert.Equal(0, offUiThread);
            Phone.LogOff();
        }

        /// <summary>
        /// Ids of the page's flat list sorted by each service's parent Order, which is the
        /// numbering the app keeps.
        /// </summary>
        private static IEnumerable<string> Numbered(MainServicesViewModel main, int page) =>
            main.ServiceTypes[page].ServicesFlatList.OrderBy(s => s.Parent.Order).Select(s => s.Id).ToList();

        /// <summary>
        /// Ids in the grouped order the page shows; an empty list when the page or its groups
        /// aren't loaded yet, so Count can be checked from the start.
        /// </summary>
        private static List<string> Order(MainServicesViewModel main, int page = 0) =>
            main.ServiceTypes?.ElementAtOrDefault(page)?.GroupedServices?.SelectMany(g => g.ChildrenAsObservable).Select(s => s.Id).ToList() ?? new List<string>();
    }
}
