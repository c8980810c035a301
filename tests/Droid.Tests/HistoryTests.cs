using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using MvvmCross;
using PelviDor.Mobile.Application.Core.Models.Anomalies;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.OperationsHistory;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Presentation.Logic.Views.Operations;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;
using View = Android.Views.View;
using Xunit;

namespace Droid.Tests
{
    /// <summary>
    /// The driver's operations history: the manual selection's operation types, and a delivery's
    /// pictures.
    /// </summary>
    public class HistoryTests
    {
        [Fact]
        public async Task TheManualSelectionsDialogListsTheTypesAndTheTwoChosenListTheirOperationsAndStayTicked()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();

            // Picking 10's incident (the sender has no goods, no field to fill), an operation of a type to choose.
            Phone.OpenDetails("0010100000010", 1);
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_ADDINCIDENT.ResourceKey));
            Phone.WaitFor<AnomalySelectionViewModel>();
            Phone.Row<Android.Support.V7.Widget.RecyclerView>(Resource.Id.anomalies, item => (item as Anomaly)?.Description == "Remitente no tiene la mercancia").PerformClick();
            Phone.WaitFor<AnomalyViewModel>();
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));
            Phone.WaitFor<MainServicesViewModel>();

            // The history's manual selection page; its option opens the dialog, a row a type with its description.
            var history = OpenHistoryPage(OperationTypesViewEnum.ManualSelection);
            var page = history.OperationTypes.Single(p => p.OperationType.Key == OperationTypesViewEnum.ManualSelection);
            var rows = OpenTypes(texts);
            Assert.Equal(history.OperationsTypes.Select(t => t.Description), rows.Select(r => r.Text));

            // The incidents in pickings and in deliveries, ticked and confirmed: the page lists their operations.
            var chosen = new[] { OperationTypeEnum.PickingAddIssue, OperationTypeEnum.DeliveryAddIssue };
            foreach (var row in rows.Where(r => r.Checked != chosen.Contains(Type(history, r))))
            {
                row.PerformClick();
            }
            Phone.ViewsIn<Button>(Phone.WaitForDialog().ContentView).Single(b => b.Text == "Aceptar").PerformClick();
            Phone.WaitFor<OperationsHistoryViewModel>(h => page.Operations.SelectMany(g => g.ChildrenAsObservable).Any(o => o.AuxID == "0010100000010"));
            Assert.All(page.Operations.SelectMany(g => g.ChildrenAsObservable), o => Assert.Contains(o.Type, chosen));

            // The dialog opens again with those two ticked.
            rows = OpenTypes(texts);
            Assert.Equal(chosen.OrderBy(t => t), rows.Where(r => r.Checked).Select(r => Type(history, r)).OrderBy(t => t));
            Phone.ViewsIn<Button>(Phone.WaitForDialog().ContentView).Single(b => b.Text == "Cancelar").PerformClick();

            Phone.LogOff();
        }

        [Fact]
        public async Task ADeliverySignedWithTwoPhotosShowsItsSignatureAndItsPhotosInTheHistory()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn("0010100043", "ruta43");

            // Delivery 15: its details, Continuar, Continuar; the signature screen first says it has no point corners.
            Phone.OpenDetails("0010100000015");
            Phone.ToSignature();

            // Two photos from the signature screen's "Add Photos", then the signature, its signer and Aceptar.
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_ADDPHOTOS.ResourceKey));
            for (var taken = 1; taken <= 2; taken++)
            {
                Phone.Menu(texts.GetText(Constants.OPTIONBASE_TAKEPHOTO.ResourceKey));
                Phone.TakePhoto();
                Phone.WaitFor<PhotoFreeCaptureViewModel>(p => p.TotalTakenPhotos == taken);
            }
            Phone.Menu("Continuar");
            SignatureTests.Page(Phone.WaitFor<SignatureViewModel>()).OfType<Button>().First(b => b.Text == "Firmar").PerformClick();
            Phone.WaitFor<SignatureCaptureViewModel>();
            Phone.View<SignaturePad.SignaturePadView>(Resource.Id.signature_pad).AddStroke(Enumerable.Range(0, 20).Select(i => new System.Drawing.PointF(20 + i * 10, 100 + i % 5 * 10)).ToArray());
            Phone.Menu("Continuar");
            var edits = SignatureTests.Page(Phone.WaitFor<SignatureViewModel>()).OfType<EditText>().ToList();
            edits[0].Text = "Ana Perez";
            edits[1].Text = "12345678Z";
            Phone.Menu("Aceptar");
            Phone.WaitFor<MainServicesViewModel>();

            // The server keeps both photos, as images (type 2), once the sync has sent them.
            var photos = 0;
            for (var waited = 0; waited < 600 && photos < 2; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
                lock (Phone.Server.Lock)
                {
                    photos = (Phone.Server.Root["Files"] as JsonArray)?.Count(f => ((string)f["FileName"]).StartsWith("0010100000015") && (string)f["Type"] == "2") ?? 0;
                }
            }
            Assert.Equal(2, photos);

            // Its detail among the finished deliveries shows the signature's picture, and "Common Photos" its two photos.
            OpenHistoryPage(OperationTypesViewEnum.FinishedDeliveries);
            Phone.Row<Android.Support.V7.Widget.RecyclerView>(View.NoId, item => (item as OperationPresentation)?.AuxID == "0010100000015").PerformClick();
            Phone.WaitFor<OperationDetailViewModel>(d => d.ShowSignatures && d.Images.Count == 1);
            Phone.View<ImageView>(View.NoId, i => i.Bitmap != null && i.IsShown);
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_SHOW_OPERATION_PHOTOS.ResourceKey));
            Phone.WaitFor<OperationDetailViewModel>(d => !d.ShowSignatures && d.Images.Count == 2);
            Phone.View<TextView>(View.NoId, t => t.Text == "0010100000015 1/2" && t.IsShown);
            Phone.View<ImageView>(View.NoId, i => i.Bitmap != null && i.IsShown);

            ActivityThread.Current.Back();
            Phone.WaitFor<OperationsHistoryViewModel>();
            Phone.LogOff();
        }

        /// <summary>
        /// Opens the operations history from the driver's main menu and turns it to the page.
        /// </summary>
        private static OperationsHistoryViewModel OpenHistoryPage(OperationTypesViewEnum key)
        {
            Phone.OpenDriversMenu().ProcessOptionCommand.Execute("OperationsHistory");
            var history = Phone.WaitFor<OperationsHistoryViewModel>(h => h.OperationTypes?.Count > 0);
            var index = history.OperationTypes.IndexOf(history.OperationTypes.Single(p => p.OperationType.Key == key));
            Phone.View<FragmentViewPager>(Resource.Id.ViewPagerOperationsHistory).SetCurrentItem(index, true);
            return history;
        }

        /// <summary>
        /// The menu's option opens the operation types' dialog: its rows, a check box each.
        /// </summary>
        private static CheckBox[] OpenTypes(ITextLanguageBinder texts)
        {
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_SELECTOPERATIONS.ResourceKey));
            var list = (Android.Support.V7.Widget.RecyclerView)Phone.WaitForDialog().ContentView.FindViewById(Resource.Id.RecyclerItemContainer);
            return list.ViewHolders.Select(h => (CheckBox)h.ItemView).ToArray();
        }

        private static OperationTypeEnum Type(OperationsHistoryViewModel history, CheckBox row) =>
            history.OperationsTypes.Single(t => t.Description == row.Text).Type;
    }
}
