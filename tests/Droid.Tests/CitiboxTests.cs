using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;
using PelviDor.Mobile.Application.Core.Models.Anomalies;
using PelviDor.Mobile.Application.Core.ViewModels.Citibox;
using PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes;
using Xunit;
using Resource = PelviDor.Mobile.Application.Droid.Resource;

namespace Droid.Tests
{
    public class CitiboxTests
    {
        [Fact]
        public async Task DeliveryNineGoesVolumeByVolumeIntoACitiboxLockerToItsFin()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn();
            Phone.OpenDetails("0010100000009");
            Phone.Menu("Continuar");

            // Each volume is read first: the amounts say so, and the row's red mark opens the volumes received.
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            var amounts = Phone.Row<MvxRecyclerView>(View.NoId, item => item is PelviDor.Mobile.Application.ViewModels.Valorization.AmountModel);
            ((ViewGroup)amounts).ChildViews.OfType<ImageView>().First(i => i.Visibility == ViewStates.Visible).PerformClick();
            Phone.WaitFor<VolumesReceivedViewModel>();
            // The first volume's code is typed, and the keyboard's done key reads it; the others are scanned.
            var typed = Phone.View<EditText>(View.NoId, e => e.IsShown);
            typed.Text = "E001010010100000009001";
            typed.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            Phone.WaitFor<VolumesReceivedViewModel>(v => v.GroupedVolumes.Single().ChildrenAsObservable.Count == 1);
            for (var volume = 2; volume <= 3; volume++)
            {
                Phone.Menu("Barcode Reader");
                Phone.Scan($"E001010010100000009{volume:000}", ZXing.BarcodeFormat.CODE_128);
                Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            }
            Phone.Menu("Continuar");
            Phone.WaitFor<ValorizationViewModel>();
            Phone.Menu("Continuar");

            // The Citibox page: the label code read from its QR code, the phone (the country code comes filled).
            var signature = Phone.WaitFor<SignatureViewModel>(s =>
            {
                if (s.SelectedSignatureType == null && Android.App.Dialog.Open.LastOrDefault(d => d.IsShowing) is Android.App.AlertDialog message)
                {
                    // The delivery has no point corners, which the message says (an empty one kept the screen waiting).
                    Assert.NotEmpty(message.MessageText);
                    message.ClickButton(DialogInterface.ButtonPositive);
                }
                return s.SelectedSignatureType != null && s.SignatureTypes?.Any(t => t.SignatureType is CitiboxSignatureType) == true;
            });
            Phone.View<SignatureViewPager>(Resource.Id.pager).SetCurrentItem(signature.SignatureTypes.IndexOf(signature.SignatureTypes.First(t => t.SignatureType is CitiboxSignatureType)), true);
            Phone.View<Button>(View.NoId, b => b.Text == "Barcode" && b.IsShown).PerformClick();
            Phone.Scan("CBX123456", ZXing.BarcodeFormat.QR_CODE);
            // The button's camera reads on until the driver stops it (the menu's Barcode Reader).
            Phone.WaitForScanner();
            Phone.Menu("Barcode Reader");
            var phone = (View)Phone.View<MultiAutoCompleteTextViewLayout>(View.NoId, v => v.IsShown);
            while (!(phone is TextView))
            {
                phone = ((ViewGroup)phone).ChildViews.First();
            }
            ((TextView)phone).Text = "666123456";
            Phone.Menu("Aceptar");

            // The first volume's box has problems: "Problema" lists the locker's four; the one that does
            // not fit asks the locker for another box.
            Phone.WaitFor<AffectedVolumesViewModel>(a => a.Volumes.Count == 3);
            Phone.Row<MvxRecyclerView>(Resource.Id.Recycler, item => item is AffectedVolume).FindViewWithTag("AffectedVolumeLinearLayout").PerformClick();
            var troubled = Phone.WaitFor<OpenCitiboxBoxViewModel>();
            var firstBox = troubled.BoxDescription;
            var problems = ChooseProblem(troubled.TextSource.GetText("Label_item_CitiboxFitProblem"));
            Assert.All(new[] { "Label_item_CitiboxAnotherIncidentProblem", "Label_item_CitiboxCLosedDoorProblem", "Label_item_CitiboxDoorOpenAndCloseDoorProblem", "Label_item_CitiboxFitProblem" },
                key => Assert.Contains(troubled.TextSource.GetText(key), problems));
            Phone.WaitFor<OpenCitiboxBoxViewModel>(b => b.BoxDescription != firstBox && Dialog(d => d.MessageText == b.TextSource.GetText("Label_item_NewMailBoxConfirmation")) != null);
            Dialog(d => true).ClickButton((int)DialogButtonType.Positive);

            // Another incident cancels the parcel; the support dialog says what Accept does, and
            // Accept calls the locker's support.
            ChooseProblem(troubled.TextSource.GetText("Label_item_CitiboxAnotherIncidentProblem"));
            AlertDialog support = null;
            Phone.WaitFor<OpenCitiboxBoxViewModel>(b => (support = Dialog(d => d.ContentView != null && Phone.ViewsIn<TextView>(d.ContentView).Any(t => t.Id == Resource.Id.txtCustomProgress))) != null);
            Assert.NotEmpty(Phone.ViewsIn<TextView>(support.ContentView).Single(t => t.Id == Resource.Id.txtCustomProgress).Text);
            var shown = ActivityThread.Current.Shown.Count;
            support.ClickButton((int)DialogButtonType.Positive);
            Phone.WaitFor<AffectedVolumesViewModel>(a => ActivityThread.Current.Shown.Skip(shown).Any(m => m.Kind == "intent"));
            var call = Assert.Single(ActivityThread.Current.Shown.Skip(shown), m => m.Kind == "intent");
            Assert.Equal((Intent.ActionCall, "tel:900100200"), (call.Title, call.Text));

            // Each volume tapped gets a box: the driver opens it, puts the volume in and confirms.
            for (var left = 3; left > 0; left--)
            {
                Phone.WaitFor<AffectedVolumesViewModel>(a => a.Volumes.Count == left);
                Phone.Row<MvxRecyclerView>(Resource.Id.Recycler, item => item is AffectedVolume).FindViewWithTag("AffectedVolumeLinearLayout").PerformClick();
                var box = Phone.WaitFor<OpenCitiboxBoxViewModel>();
                Phone.View<Button>(View.NoId, b => b.Text == "Abrir" && b.IsShown).PerformClick();
                // The dialog that opens the box reads the box and its code.
                var open = Phone.WaitForDialog();
                Assert.Equal(new[] { box.BoxDescription, box.BoxCode }, Phone.ViewsIn<TextView>(open.ContentView).Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t)));
                open.ClickButton((int)DialogButtonType.Positive);
                Phone.View<CheckBox>(View.NoId, c => c.Text == box.DepositedPackageConfirm && c.IsShown).Checked = true;
                // The last confirm opens the main list, whose start goes on on the UI thread.
                Phone.Menu(box.TextSource.GetText(PelviDor.Mobile.Presentation.Logic.Common.Constants.OPTIONBASE_CONFIRM.ResourceKey), onUiThread: true);
            }
            // After the last the main list says so.
            var main = Phone.WaitFor<MainServicesViewModel>();
            var done = Phone.WaitForDialog();
            Assert.Equal(main.TextSource.GetText("Message_Success_OperationCompleted"), done.MessageText);
            done.ClickButton((int)DialogButtonType.Positive);

            // The app's sync uploads the whole delivery once the last volume is in.
            Assert.Equal("FIN", (string)Phone.ServerService("0010100000009", s => (string)s["CurrentState"] == "FIN")["CurrentState"]);
            Phone.LogOff();
        }

        /// <summary>
        /// The driver taps "Problema" and the problem with the text; the problems listed.
        /// </summary>
        private static List<string> ChooseProblem(string problem)
        {
            Phone.View<Button>(View.NoId, b => b.Text == "Problema" && b.IsShown).PerformClick();
            MvxRecyclerView list = null;
            Phone.WaitFor<OpenCitiboxBoxViewModel>(b => (list = Dialog(d => true)?.ContentView is View content ? Phone.ViewsIn<MvxRecyclerView>(content).FirstOrDefault(l => l.ViewHolders.Count > 0) : null) != null);
            var problems = list.ViewHolders.Cast<IMvxRecyclerViewHolder>().Select(h => ((Anomaly)h.DataContext).Description).ToList();
            list.ViewHolders[problems.IndexOf(problem)].ItemView.PerformClick();
            return problems;
        }

        /// <summary>
        /// The dialog on top, when it matches.
        /// </summary>
        private static AlertDialog Dialog(System.Func<AlertDialog, bool> matches) =>
            Android.App.Dialog.Open.LastOrDefault(d => d.IsShowing) is AlertDialog dialog && matches(dialog) ? dialog : null;
    }
}
