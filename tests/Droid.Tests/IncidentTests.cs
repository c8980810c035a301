/*
 * Every test drives the app's incident screens through the shared Phone helper. Each one starts
 * the app, signs in, opens a service's details, adds an incident and picks its type by the
 * anomaly's state name or description. It then fills the fields through the view model or their
 * on-screen rows and ends back on the login screen, because all tests share one running app.
 * OpenIncidentAsync and LeaveAndLogOff wrap the opening and closing steps, and the field-types
 * test polls the test server until the uploaded operation's parameters appear.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using Android.App;
using Android.Views;
using Android.Widget;
using MvvmCross;
using PelviDor.Mobile.Application.Core.Models.Anomalies;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems.ALVIVODetailItemsTypes;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.Droid.Controls.Views.DetailItems;
using PelviDor.Mobile.Application.ViewModels;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;
using RecyclerView = Android.Support.V7.Widget.RecyclerView;
using Xunit;

namespace Droid.Tests
{
    public class IncidentTests
    {
        /// <summary>
        /// The wrong address incident needs a volume received: with the address typed and no volume
        /// read, Accept is kept back.
        /// </summary>
        [Fact]
        public async Task TheWrongAddressIncidentKeepsAcceptBackWhileNoVolumeIsRead()
        {
            // The readiness predicate waits for the volumes-received item, because the detail
            // items load after the incident screen appears; the name matches the anomaly's state
            // name, not its description.
            var incident = await OpenIncidentAsync("Direccion incorrecta", a => a.DetailItems?.OfType<ALVIVODetailItemVolumesReceived>().Any() == true);

            // Once the address field holds text, the volumes-received item is the only invalid
            // one, and Assert.Single checks that exactly one remains.
            incident.DetailItems.OfType<ALVIVODetailItemText>().First().Value = "Calle de Alcala 122";
            Assert.Single(incident.DetailItems, d => !d.IsValid());
            Assert.False(incident.DetailItems.OfType<ALVIVODetailItemVolumesReceived>().Single().IsValid());
            // The confirm option stays in the screen's context commands but is inactive, so Accept
            // cannot be used.
            Assert.False(incident.AvailableContextCommands.Single(o => o.Id == Constants.OPTIONBASE_CONFIRM.Id).IsActive);

            // The incident is still open here, so LeaveAndLogOff has to answer the drop prompt.
            LeaveAndLogOff();
        }

        /// <summary>
        /// A refused volume's code typed on the barcode list is checked against the field's pattern:
        /// a code that is no volume's reads the app's message.
        /// </summary>
        [Fact]
        public async Task ARefusedVolumesTypedCodeIsReadOrRefusedWithTheAppsMessage()
        {
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            // This waits for the barcode-list field, whose row is then tapped to open its own
            // screen.
            await OpenIncidentAsync("Rehusado por el destinatario", a => a.DetailItems?.OfType<ALVIVODetailItemBarcodeList>().Any() == true);
            Phone.Row<Android.Support.V7.Widget.RecyclerView>(Resource.Id.RVDeliveryList, item => item is ALVIVODetailItemBarcodeList).PerformClick();
            var list = Phone.WaitFor<AnomalyBarcodeListViewModel>();

            // Setting the code directly on the view model runs the field's check: this short code
            // fails, and ErrorMessage holds the text resolved from the key, not the key itself.
            list.BarcodeNumber = "12345";
            Assert.False(list.BarcodeValid);
            Assert.Equal(texts.GetText("Label_MessageError_InvalidBarcode"), list.ErrorMessage);
            // A code that carries the opened service's number passes the same check.
            list.BarcodeNumber = "E001010010100000011001";
            Assert.True(list.BarcodeValid);

            LeaveAndLogOff();
        }

        /// <summary>
        /// Logs off from the driver's main menu with the incident open: the app asks first whether
        /// to drop it.
        /// </summary>
        private static void LeaveAndLogOff()
        {
            // Selecting the Home item acts as the Up button, leaving the incident for the details,
            // whose menu has the log-off option.
            ActivityThread.Current.TopActivity.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            Phone.Menu(Mvx.IoCProvider.Resolve<ITextLanguageBinder>().GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey));
            // The positive button agrees to drop the unsaved incident; the wait for the login view
            // model leaves the app where the next test's sign-in expects it.
            Phone.WaitForDialog().ClickButton((int)Android.Content.DialogButtonType.Positive);
            Phone.WaitFor<LoginViewModel>();
        }

        /// <summary>
        /// The service defaults to 0010100000011. The ready predicate is handed to WaitFor, whose
        /// type argument is inferred as AnomalyViewModel, so each caller chooses which detail item
        /// must be loaded first.
        /// </summary>
        private static async Task<AnomalyViewModel> OpenIncidentAsync(string name, System.Func<AnomalyViewModel, bool> ready, string service = "0010100000011")
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();

            Phone.OpenDetails(service);
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_ADDINCIDENT.ResourceKey));
            Phone.WaitFor<AnomalySelectionViewModel>();
            // The null-conditional match skips rows whose item is not an Anomaly or has no state.
            Phone.Row<Android.Support.V7.Widget.RecyclerView>(Resource.Id.anomalies, item => (item as Anomaly)?.State?.Name == name).PerformClick();
            return Phone.WaitFor(ready);
        }

        [Fact]
        public async Task AnIncidentAcceptedFromTheDetailsClosesItsScreenForTheMainList()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();

            Phone.OpenDetails("0010100000003");
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_ADDINCIDENT.ResourceKey));
            Phone.WaitFor<AnomalySelectionViewModel>();
            // Any non-null row will do: this test only needs some incident type that has a list
            // field.
            Phone.Row<Android.Support.V7.Widget.RecyclerView>(Resource.Id.anomalies, item => item != null).PerformClick();
            // The wait ends only once the list field's options are loaded, since picking one needs
            // them.
            var incident = Phone.WaitFor<AnomalyViewModel>(a => a.DetailItems?.OfType<ALVIVODetailItemList>().Any(l => l.Options?.Any() == true) == true);

            // Motivo is a mandatory list: the driver picks one of its options before accepting.
            var motivo = incident.DetailItems.OfType<ALVIVODetailItemList>().Single();
            // The mandatory list is invalid until an option is chosen.
            Assert.False(motivo.IsValid());
            // Running the option command with the option whose key is "Local cerrado" stands in
            // for the driver's tap.
            motivo.OptionClickCommand.Execute(motivo.Options.Single(o => o.Key == "Local cerrado"));

            // The incident is saved and its screen gives way to the main list.
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));
            // Reaching the main list shows the incident's screen has closed.
            Phone.WaitFor<MainServicesViewModel>();

            // The driver logs off from the main menu, as the other tests find the app.
            Phone.LogOff();
        }

        /// <summary>
        /// The damaged goods incident has a field of each other type: each is filled through its row
        /// (a wrong number shows its error), and the incident reaches the server with their outputs.
        /// </summary>
        [Fact]
        public async Task AnIncidentsOtherFieldTypesAreFilledThroughTheirRowsAndReachTheServer()
        {
            // Damaged goods is opened on service 0010100000003; the wait holds until the point
            // list has its two options.
            var incident = await OpenIncidentAsync("Mercancia danada", a => a.DetailItems?.OfType<AlvivoDetailItemPointList>().Any(p => p.Options.Count == 2) == true, "0010100000003");
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            // The local Row<T> looks up afresh, on each call, the row of the incident's list whose
            // item is of type T.
            View Row<T>() => Phone.Row<RecyclerView>(Resource.Id.RVDeliveryList, item => item is T);

            Phone.ViewsIn<CheckBox>(Row<ALVIVODetailItemBool>()).Single().Checked = true;
            var number = Phone.ViewsIn<DetailItemInt>(Row<ALVIVODetailItemInt>()).Single();
            number.Text = "25";
            // The wait needs both the typed value and the "Error" label, because the row updates
            // after the text change.
            Phone.WaitFor<AnomalyViewModel>(a => number.Text == "25" && Phone.ViewsIn<TextView>(Row<ALVIVODetailItemInt>()).Any(t => t.Text == "Error"));
            // Changing the number to 3 clears the error, and the later upload sends BDA as "3".
            number.Text = "3";
            Phone.WaitFor<AnomalyViewModel>(a => !Phone.ViewsIn<TextView>(Row<ALVIVODetailItemInt>()).Any(t => t.Text == "Error"));
            Phone.ViewsIn<DetailItemDatetime>(Row<ALVIVODetailItemDate>()).Single().PerformClick();
            // Accepting the date dialog as shown gives today's date, which the expected FDA value
            // rebuilds.
            Phone.WaitForDialog().ClickButton((int)Android.Content.DialogButtonType.Positive);

            // The photo list takes a photo on the photo screen, and its row counts it.
            Row<ALVIVODetailItemPhotoList>().PerformClick();
            Phone.WaitFor<PhotoFreeCaptureViewModel>();
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_TAKEPHOTO.ResourceKey));
            Phone.TakePhoto();
            Phone.WaitFor<PhotoFreeCaptureViewModel>(p => p.HasPhotos);
            Phone.Menu("Continuar");
            // The photo list's row shows the count as "1 fotos" once the photo screen returns.
            Phone.WaitFor<AnomalyViewModel>(a => Phone.ViewsIn<EditText>(Row<ALVIVODetailItemPhotoList>()).Single().Text == "1 fotos");

            // The proof: the signature screen (after its message that the delivery has no point corners), signed by the receiver.
            Row<ALVIVODetailItemProof>().PerformClick();
            // This dismisses the message that the delivery has no point corners, which appears
            // before the signature page.
            Phone.WaitForDialog().ClickButton((int)Android.Content.DialogButtonType.Positive);
            Phone.View<Button>(View.NoId, b => b.Text == "Firmar" && b.IsShown).PerformClick();
            Phone.WaitFor<SignatureCaptureViewModel>();
            Phone.View<SignaturePad.SignaturePadView>(Resource.Id.signature_pad).AddStroke(Enumerable.Range(0, 20).Select(i => new System.Drawing.PointF(20 + i * 10, 100 + i % 5 * 10)).ToArray());
            Phone.Menu("Continuar");
            Phone.WaitFor<SignatureViewModel>();
            // The signer's fields are read from the signature pager's current page: the first
            // takes the name, the second the ID.
            var signer = Phone.ViewsIn<EditText>(((Android.Support.V4.App.Fragment)Phone.View<SignatureViewPager>(Resource.Id.pager).CurrentPageObject).View).ToList();
            signer[0].Text = "Ana Perez";
            signer[1].Text = "12345678Z";
            Phone.Menu("Continuar");
            // The proof becomes valid only once the signature and its signer are back on the
            // incident.
            Phone.WaitFor<AnomalyViewModel>(a => a.DetailItems.OfType<ALVIVODetailItemProof>().Single().IsValid());

            // The multi-select list's screen: two options chosen, and the row counts them.
            Row<ALVIVODetailItemMultiSelectList>().PerformClick();
            // The multi-select screen is ready when its three options have loaded.
            Phone.WaitFor<MultiSelectListViewModel>(m => m.Options?.Count == 3);
            Phone.Row<RecyclerView>(Resource.Id.detailItemMultiSelectList, o => (o as MultiSelectListOption)?.Name == "Caja rota").PerformClick();
            Phone.Row<RecyclerView>(Resource.Id.detailItemMultiSelectList, o => (o as MultiSelectListOption)?.Name == "Contenido roto").PerformClick();
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));
            Phone.WaitFor<AnomalyViewModel>(a => Phone.ViewsIn<EditText>(Row<ALVIVODetailItemMultiSelectList>()).Single().Text == "2 danos elegidos");
            // Selecting the second point in the spinner sets the point values that appear at the
            // end of the expected JSON.
            Phone.ViewsIn<Spinner>(Row<AlvivoDetailItemPointList>()).Single().SetSelection(1);

            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));
            Phone.WaitFor<MainServicesViewModel>();
            // Polling runs up to 600 rounds of 100 ms, about 60 seconds, and stops as soon as the
            // values are found.
            JsonNode values = null;
            for (var waited = 0; waited < 600 && values == null; waited++)
            {
                // Running the main looper's pending work lets the app's sync advance while the
                // test thread waits.
                Android.OS.Looper.MainLooper?.RunPending();
                System.Threading.Thread.Sleep(100);
                lock (Phone.Server.Lock)
                {
                    // The lock keeps the server's data steady while the query runs. The query
                    // takes the DeliveryAddIssue operations, parses each Parameters string as JSON
                    // and keeps the anomalyValues of the one with g3code DAN for service
                    // 0010100000003.
                    values = (Phone.Server.Root["Operations"] as JsonArray)?.Where(o => (string)o["OperationType"] == "DeliveryAddIssue").Select(o => JsonNode.Parse((string)o["Parameters"]))
                        .FirstOrDefault(p => (string)p["g3code"] == "DAN" && (string)p["serviceNumber"] == "0010100000003")?["anomalyValues"];
                }
            }
            // The comparison is on the exact string, so the key order and each value's form must
            // match, for example the bool as "True" and the date as dd/MM/yyyy.
            Assert.Equal("{\"EMB\":\"True\",\"BDA\":\"3\",\"FDA\":\"" + System.DateTime.Now.ToString("dd/MM/yyyy") + "\",\"FOT\":\"1\",\"FIR\":\"True\",\"DAN\":[\"Caja rota\",\"Contenido roto\"],"
                         + "\"PointTypeOperation\":\"PC\",\"PointCodeOperation\":\"PC02\"}", values?.ToJsonString());

            // The incident is already saved, so logging off from the main list needs no prompt.
            Phone.LogOff();
        }

        [Fact]
        public async Task AWrongAddressTooShortShowsTheTextOfItsError()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();

            Phone.OpenDetails("0010100000005");
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_ADDINCIDENT.ResourceKey));
            Phone.WaitFor<AnomalySelectionViewModel>();
            Phone.Row<Android.Support.V7.Widget.RecyclerView>(Resource.Id.anomalies, item => (item as Anomaly)?.Description == "Direccion incorrecta").PerformClick();
            // This waits for the text field with a minimum length of 5.
            var incident = Phone.WaitFor<AnomalyViewModel>(a => a.DetailItems?.OfType<ALVIVODetailItemText>().Any(t => t.MinLength == 5) == true);

            // The corrected address is shorter than its minimum: the field shows the text of the item's error, not its key.
            var address = Phone.ViewsIn<DetailItemTextEditText>(Phone.Row<Android.Support.V7.Widget.RecyclerView>(Resource.Id.RVDeliveryList, item => (item as ALVIVODetailItemText)?.MinLength == 5)).Single();
            // Three characters are fewer than the minimum of 5, so the field's error is set.
            address.Text = "abc";
            Phone.WaitFor<AnomalyViewModel>(a => address.Error != null);
            // The item's ErrorMessage differs from what the field shows, while the field shows the
            // text "Error Min Length".
            var error = incident.DetailItems.OfType<ALVIVODetailItemText>().Single(t => t.MinLength == 5).ErrorMessage;
            Assert.NotEqual(error, address.Error);
            Assert.Equal("Error Min Length", address.Error);

            // The driver leaves the incident and the details, then logs off.
            ActivityThread.Current.TopActivity.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            // The incident is left unsaved, so the log-off shows a prompt, and its positive button
            // drops the incident.
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey));
            Phone.WaitForDialog().ClickButton((int)Android.Content.DialogButtonType.Positive);
            Phone.WaitFor<LoginViewModel>();
        }
    }
}
